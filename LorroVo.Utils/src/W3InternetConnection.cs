/*
 * Builds an error page for a URL that could not be reached. It reads NoInternetConnection.html
 * from the directory of the executing assembly, replaces every ${URL} placeholder with the given
 * URL, and writes the result to a new temporary file whose FileInfo it returns. It returns null
 * when the assembly path, its directory or the template is missing. Exists always reports true.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace LorroVo.Utils
{
	public class W3InternetConnection
	{
        public static bool Exists
        {
            get { return true; }
        }

		public static FileInfo getErrorInformationHtmlFile(string originalUrl)
		{
			// load html template
			string dllPath = Assembly.GetExecutingAssembly().Location;

			if (!string.IsNullOrEmpty(dllPath))
			{
				FileInfo dllInfo = new FileInfo(dllPath);
				DirectoryInfo dllDir = dllInfo.Directory;

				if (dllDir.Exists)
				{
					// now load template
					FileInfo templateInfo = new FileInfo(dllDir + "\\" + "NoInternetConnection.html");

					if (templateInfo.Exists)
					{
						StreamReader sr = new StreamReader(templateInfo.OpenRead());

						string htmlContent = sr.ReadToEnd();
						sr.Close();

						// replace
						htmlContent = htmlContent.Replace("${URL}", originalUrl);

						// write back on temp file
						FileInfo tempInfo = new FileInfo(Path.GetTempFileName());

						StreamWriter sw = new StreamWriter(tempInfo.OpenWrite());
						sw.Write(htmlContent);
						sw.Flush();
						sw.Close();

						return tempInfo;
					}
				}
			}

			return null;
		}
	}
}
