using System;
using System.IO;
using System.Xml;
using Quadato.SOA.Utils;

namespace LorroVo.Utils
{
	public class PackageItem
	{
		public static PackageItem create(XmlNode packageItem)
		{
			// only items with a non-empty locator will be accepted
			if (packageItem.Attributes["locator"] != null && !string.IsNullOrEmpty(packageItem.Attributes["locator"].Value))
			{
				PackageItem pi = new PackageItem();
				pi.m_locator = packageItem.Attributes["locator"].Value;

				if (packageItem.Attributes["name"] != null)
				{
					pi.m_name = packageItem.Attributes["name"].Value;
				}

				if (packageItem.Attributes["type"] != null)
				{
					pi.m_type = packageItem.Attributes["type"].Value;
				}

				if (packageItem.Attributes["filesize"] != null)
				{
					pi.m_filesize = packageItem.Attributes["filesize"].Value;
				}

				if (packageItem.Attributes["checksum"] != null)
				{
					pi.m_checksum = packageItem.Attributes["checksum"].Value;
				}

				if (packageItem.Attributes["optional"] != null)
				{
					// set to false (false is default)
					pi.m_optional = false;

					// overwrite only if it is 1 (just because above it has been false by default)
					if (packageItem.Attributes["optional"].Value == "1")
					{
						pi.m_optional = true;
					}
				}

				return pi;
			}

			return null;
		}

		// This is not used by .Net itself, but by the XML serializer
		public PackageItem()
		{
			m_type = string.Empty;
			m_name = string.Empty;
			m_locator = string.Empty;
			m_filesize = string.Empty;
			m_checksum = string.Empty;
			m_optional = false;
			m_p8partnr = string.Empty;
		}

		public string Type
		{
			get { return m_type; }
			set
			{
				m_clientFileInfo = null;
				m_type = value;
			}
		}

		public string TypeText
		{
			get
			{
				switch (m_type)
				{
					case "partxml":
						return Properties.Resources.PartxmlText;
					case "picture":
						return Properties.Resources.PictureText;
					case "macro":
						return Properties.Resources.MacroText;
					case "project":
						return Properties.Resources.ProjectText;
					case "macro3d":
						return Properties.Resources.Macro3dText;
					case "contour":
						return Properties.Resources.KonturenText;
					case "gmacro":
						return Properties.Resources.GrafikMacroText;
					default:
						return Properties.Resources.DocumentText;
				}
			}
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public string Locator
		{
			get { return m_locator; }
			set
			{
				m_clientFileInfo = null;
				m_locator = value;
			}
		}

		public string Filesize
		{
			get { return m_filesize; }
			set { m_filesize = value; }
		}

		public string Checksum
		{
			get { return m_checksum; }
			set { m_checksum = value; }
		}

		public bool Optional
		{
			get { return m_optional; }
			set { m_optional = value; }
		}

		public string P8PartNr
		{
			get { return m_p8partnr; }
			set { m_p8partnr = value; }
		}

		public string LocalFileState
		{
			get
			{
				switch (getFileState())
				{
					case FileState.LocalFileExistsButOlder:
						return Properties.Resources.FileAlreadyExistsButOlder;
					case FileState.LocalFileExistEqual:
						return Properties.Resources.FileAlreadyExists;
					default:
						return Properties.Resources.NoLocalFile;
				}
			}
		}

		public FileState getFileState(bool forceRefresh)
		{
			m_clientFileInfo = null;
			return getFileState();
		}


		public FileState getFileState()
		{
			if ((ClientFileInfo != null) && ClientFileInfo.Exists && (!string.IsNullOrEmpty(m_filesize)))
			{
				long myFilesize = -1;

				if (long.TryParse(m_filesize, out myFilesize))
				{
					myFilesize = long.Parse(m_filesize);
				}

				// do a rough test
				if (myFilesize == ClientFileInfo.Length)
				{
					//
					// maybe no need to analyze evenm more 
					// test in package, not in order to update partxml
					//
					if(!string.IsNullOrEmpty(m_checksum) 
						&& ChecksumHelper.getSingleton().verifyChecksum(ClientFileInfo, Checksum))
					{
						return FileState.LocalFileExistEqual;
					}
				}

				return FileState.LocalFileExistsButOlder;
			}

			return FileState.NoLocalFile;
		}

		public FileInfo ClientFileInfo
		{
			get
			{
				// if already done then return the info here
				if ((m_clientFileInfo == null) && (!string.IsNullOrEmpty(m_type)) && (!string.IsNullOrEmpty(m_locator)))
				{
					string filepath = getTargetFilePath(true);

					if (!string.IsNullOrEmpty(filepath))
					{
						// try to create the FileInfo object, check for exceptions!
						try
						{
							m_clientFileInfo = new FileInfo(filepath);
						}
						catch (Exception)
						{
							m_clientFileInfo = null;
						}
					}
				}

				return m_clientFileInfo;
			}
		}

		// This Conversion is needed by PackageCollector.setPackageItems() method ...
		public static implicit operator XmlNode(PackageItem packageItem)
		{
			return null;
		}

		public string TargetFilePath
		{
			get
			{
				if (null == ClientFileInfo)
				{
					return string.Empty;
				}

				return ClientFileInfo.FullName;
			}
		}

		/// <summary>
		/// Dedicated path created by EpImportGistle for the modified part.xml files
		/// Is empty for package items that are not modified part.xml files
		/// </summary>
		public string ModifiedPartXmlFilePath { get; set; }

		public bool ChecksumError { get; set; }

		[System.Xml.Serialization.XmlIgnore]
		public string DownloadLink { get; set; }

		// holds the downloaded file (in the temp download directory)
		public string DownloadedFilePath { get; set; }

		// Get the possible target directory for this package item ("$(MD_XML)\\Data Portal"; "$(MD_IMG)"; ...)
		public string getTargetDirectory(bool substitutePath)
		{
			string dir = string.Empty;

			switch (m_type)
			{
				case "partxml":
					dir = "$(MD_XML)\\Data Portal";
					break;

				case "gmacro":
				case "picture":
					dir = "$(MD_IMG)";
					break;

				case "macro":
					dir = "$(MD_MACROS)";
					break;

				case "macro3d":
					dir = "$(MD_MECHANICALMODELS)";
					break;

				case "contour":
					dir = "$(MD_CONTOUR)";
					break;

				case "document":
					dir = "$(MD_DOCUMENTS)";
					break;

				case "project":
					dir = "$(MD_PROJECTS)\\Data Portal";
					break;

				default:
					break;
			}

			if (substitutePath)
			{
				dir = Quadato.DorvaLix.Base.PathMap.SubstitutePath(dir);
			}

			return dir;
		}

		// Get a possible target file path for this package item ("C:\test xml src\angle_valve_clinch.xml"; ...)
		public string getTargetFilePath(bool substitutePath)
		{
			string fileName = m_type == "partxml" ? Web.fileify(m_locator) : m_locator;
			string directory = getTargetDirectory(false);
			string filePath = System.IO.Path.Combine(directory, fileName);

			if (substitutePath)
			{
				directory = Quadato.DorvaLix.Base.PathMap.SubstitutePath(directory);
				filePath = Quadato.DorvaLix.Base.PathMap.SubstitutePath(filePath);
			}

			// the file has to stay inside its target directory
			if (!isInsideDirectory(directory, filePath))
			{
				return string.Empty;
			}

			return filePath;
		}

		private static bool isInsideDirectory(string directory, string filePath)
		{
			try
			{
				string baseDir = System.IO.Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory)
					.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
					+ System.IO.Path.DirectorySeparatorChar;
				string fullPath = System.IO.Path.GetFullPath(filePath);

				return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void copyToTargetLocation()
		{
			if (!System.IO.File.Exists(DownloadedFilePath))
			{
				return;
			}

			var targetFilePath = TargetFilePath;

			// use the modified path for part.xml, if available
			if (Type == "partxml" && !string.IsNullOrEmpty(ModifiedPartXmlFilePath))
			{
				targetFilePath = ModifiedPartXmlFilePath;
			}

			if (string.IsNullOrEmpty(targetFilePath))
			{
				return;
			}

			if (DownloadedFilePath != targetFilePath)
			{
				// get dir path
				string dirPath = System.IO.Path.GetDirectoryName(targetFilePath);

				if (!System.IO.Directory.Exists(dirPath))
				{
					System.IO.Directory.CreateDirectory(dirPath);
				}
				else if (System.IO.File.Exists(targetFilePath))
				{
					System.IO.File.Delete(targetFilePath);
				}

				System.IO.File.Copy(DownloadedFilePath, targetFilePath, true);
			}
		}

		public void deleteDownloadedFile()
		{
			if (System.IO.File.Exists(DownloadedFilePath))
			{
				System.IO.File.Delete(DownloadedFilePath);
			}
		}

		#region Attributes

		private string m_type, m_name, m_locator, m_filesize, m_checksum;
		private bool m_optional;
		private string m_p8partnr;

		#endregion

		public enum FileState
		{
			NoLocalFile,
			LocalFileExistsButOlder,
			LocalFileExistEqual
		}

		#region local attributes (for internal use only!)

		private FileInfo m_clientFileInfo;

		#endregion
	}
}
