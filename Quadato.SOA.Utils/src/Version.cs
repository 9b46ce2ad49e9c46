using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace Quadato.SOA.Utils
{
	/// <summary>
	/// the message xml file is one way for the web server side to give messages to the user
	/// the file cover the following structure 
	/// <indoc><message type="XXX">text</message></indoc>
	/// 
	/// type can be 'error' to display some (http-) errors
	/// type can be 'group' to display the group messages (messages of the day)
	/// </summary>
	public class XmlMessage
	{
		private string mType;
		private string mMessage;
		/// <summary>
		/// Constructor of the message xml file.
		/// </summary>
		/// <param name="xmlFileName">file has been downloaded</param>
		/// <param name="expectXmlFile">set to true if we expect a message</param>
		/// <param name="downloadUrl">only used by error message</param>
		public XmlMessage(string xmlFileName, bool expectXmlFile, string downloadUrl)
		{
			//  parse the file to check, have we to display a message
			if (File.Exists(xmlFileName) == false)
			{
				// no such file
                mType = "error";
				mMessage = Properties.Resources.FileNotFound + " " + xmlFileName;
				return;
			}
			try
			{
				mType = "";
				mMessage = "";
			    
					XmlDocument XMLDoc = new XmlDocument();
					XMLDoc.XmlResolver = null;
					XMLDoc.Load(xmlFileName);
					foreach (XmlNode n1 in XMLDoc.SelectNodes("//message"))
					{
						//        <message type="type">
						//             text
						//        </message>                
						if (n1.Attributes.Count > 0 && n1.Attributes["type"] != null)
						{
							mType = n1.Attributes["type"].Value;
							if (n1.HasChildNodes == false)
								break;
							// message
							XmlNode childNode = n1.FirstChild;
							mMessage = childNode.Value;
							break;
						}
					}
				
			}
			catch (Exception)
			{
				if (expectXmlFile)
				{
					mType = "error";
					if (downloadUrl.Length > 0)
						mMessage = Properties.Resources.XmlFileError + " " + downloadUrl;
					else
						mMessage = Properties.Resources.XmlFileError + " " + xmlFileName;
				}
			}
		}
		// property: anything to write
		public bool HasMessage { get { if (mType.Length > 0) return true; else return false; } }
		// property: type
		public string Type { get { return this.mType; } }
		// property: get the message
		public string Message { get { return this.mMessage; } }

	}
	/// <summary>
	/// the version xml file is used, to decide about discrepancy of files
	/// that can be compared with the versions of the local files
	/// furthermore the version can be used by the client=caller to
	/// know about the protocol of the web server
	/// the file contain the following structure
	/// <indoc><info.version name="XXX"><info.major>1</info.major><info.minor>0</info.minor></info.version></indoc>
	/// XXX="edp" is used for the version
	/// XXX="edpp" is used for the web server communication - and to figure out which protocol is requrested by the server
	/// </summary>
	public class XmlVersion
	{
		private string mMajor = "0";
		private string mMinor = "0";
		private string mProtocolMajor = "0";
		private string mProtocolMinor = "0";
		private string mPatchlevel;
		private string mBuildlevel;
		private bool mOK;
		private bool mProtocolOK;
		/// <summary>
		/// constructor reading the current version xml file
        /// or, with bFromString set, the given xml string
		/// </summary>
		/// <param name="xmlFileName">file has been downloaded</param>
		public XmlVersion(string xmlFileName, bool bFromString = false)
		{
			mOK = false;
			mProtocolOK = false;
			if (File.Exists(xmlFileName) | bFromString)
			{
				try
				{
					mMajor = "";
					mMinor = "";
					mPatchlevel = "";
					mBuildlevel = "";

					XmlDocument XMLDoc = new XmlDocument();
					XMLDoc.XmlResolver = null;
					if(bFromString)
					{
						if (xmlFileName.Contains("info.version") == false)
							return; // xmlFileName wrong format
						XMLDoc.LoadXml(xmlFileName);
					}
					else
					{
						XMLDoc.Load(xmlFileName);
					}
					foreach (XmlNode n1 in XMLDoc.SelectNodes("//info.version"))
					{
						//        <info.version name="edp">
						//             <info.major>3</info.major>
						//             <info.minor/>
						//             <info.patchlevel/>
						//             <info.buildlevel/>
						//        </info.version>

						//        <info.version name="edpp">
						//             <info.major>2</info.major>
						//             <info.minor>4</info.minor>
						//        </info.version>					
						if (n1.Attributes.Count > 0 && n1.Attributes["name"] != null)
						{
							string strVersionName = n1.Attributes["name"].Value;
							if (strVersionName == "edp")
							{
								if (n1.HasChildNodes)
								{
									foreach (XmlNode childNode in n1.ChildNodes)
									{
										if (childNode.Name == "info.major")
											mMajor = childNode.InnerText;
										else if (childNode.Name == "info.minor")
											mMinor = childNode.InnerText;
										else if (childNode.Name == "info.patchlevel")
											mPatchlevel = childNode.InnerText;
										else if (childNode.Name == "info.buildlevel")
											mBuildlevel = childNode.InnerText;

									}
								}
								mOK = true;
							}
							else if (strVersionName == "edpp")
							{
								if (n1.HasChildNodes)
								{
									foreach (XmlNode childNode in n1.ChildNodes)
									{
										if (childNode.Name == "info.major")
											mProtocolMajor = childNode.FirstChild.Value;
										else if (childNode.Name == "info.minor")
											mProtocolMinor = childNode.FirstChild.Value;
									}
								}
								mProtocolOK = true;
							}
						}
					}
				}
				catch (Exception)
				{
					mOK = false;
				}
			}
		}
		public static bool gCheckVersion = true;
		public bool checkVersion(int clientMajorNumber, int clientMinorNumber)
		{
			// compare the protocol version from the server with that of the client
			if (mProtocolOK)
			{
				System.Int32 MajorNumber = System.Int32.Parse(mProtocolMajor);
				System.Int32 MinorNumber = System.Int32.Parse(mProtocolMinor);
                if (MajorNumber != clientMajorNumber)
                    gCheckVersion = false;
                else if (clientMinorNumber > MinorNumber)
                    gCheckVersion = false;
            }
			else
				gCheckVersion = false;
			return gCheckVersion;
		}
		public bool OK { get { return this.mOK; } }
		public bool ProtocolOK { get { return this.mProtocolOK; } } 
		// properites
		public string Major { get { return this.mMajor; } }
		public string Minor { get { return this.mMinor; } }
		public string ProtocolMajor { get { return this.mProtocolMajor; } }
		public string ProtocolMinor { get { return this.mProtocolMinor; } }
		public string Patchlevel { get { return this.mPatchlevel; } }
		public string Buildlevel { get { return this.mBuildlevel; } }
		public string Version { get { if (OK) return Major + "." + Minor + "." + Patchlevel + "." + Buildlevel; else return string.Empty; } }
	}

}
