/*
 * Collects part XML file names in insertion order, ignoring exact duplicates, and can join them
 * into one delimited string.
 */
using System.Collections.Generic;

namespace LorroVo.Utils
{
	public class PartXmlCollector
	{
		private List<string> mPartXmlFileList = new List<string>();
		private string mDelimiter = "|";

		public List<string> getFileList()
		{
			return mPartXmlFileList;
		}

		public string getFileListAsString()
		{
			string fileList = string.Empty;
			// The flag turns true after the first entry, so each later entry gets a leading
			// delimiter: a, b gives "a|b"; an empty list gives an empty string.
			bool first = false;

			foreach (string s in mPartXmlFileList)
			{
				if (first)
				{
					fileList += mDelimiter;
					fileList += s;
				}
				else
				{
					first = true;
					fileList = s;
				}
			}

			return fileList;
		}

		public void addPartXml(string filename)
		{
			if (!mPartXmlFileList.Contains(filename))
			{
				mPartXmlFileList.Add(filename);
			}
		}
	}
}
