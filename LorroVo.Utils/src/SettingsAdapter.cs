using Quadato.DorvaLix.Base;
using LorroVo.Utils.Properties;
using Microsoft.Win32;
using System;
using System.IO;
using Quadato.SOA.Utils;

namespace LorroVo.Utils
{
	public class SettingsAdapter
	{
		public static string GetStringSetting(string settingPath, string @default)
		{
			// The Settings class already implements the singleton pattern. There is no free constructor available.
			Settings settings = new Settings();

			// With 2.1 this function implicitly creates a setting if it did not exist. For the migration we have to explicitly create the setting upfront ...
			if (!settings.ExistSetting(settingPath))
			{
				// This function throws if the setting could not be created!
				settings.AddStringSetting(settingPath, new[] {@default}, new string[0]);
			}

			return settings.GetStringSetting(settingPath, 0);
		}

		public static string GetStringSetting(string settingPath)
		{
			return GetStringSetting(settingPath, string.Empty);
		}

		public static void SetStringSetting(string settingPath, string value)
		{
			// The Settings class already implements the singleton pattern. There is no free constructor available.
			Settings settings = new Settings();

			// With 2.7 this function throws if the setting does not exist or cannot be changed ...
			settings.SetStringSetting(settingPath, value, 0);
		}

		public static bool GetBoolSetting(string settingPath, bool @default)
		{
			// The Settings class already implements the singleton pattern. There is no free constructor available.
			Settings settings = new Settings();

			// With 2.1 this function implicitly creates a setting if it did not exist. For the migration we have to explicitly create the setting upfront ...
			if (!settings.ExistSetting(settingPath))
			{
				// This function throws if the setting could not be created!
				settings.AddBoolSetting(settingPath, new[] {@default});
			}

			return settings.GetBoolSetting(settingPath, 0);
		}

		public static bool GetBoolSetting(string settingPath)
		{
			return GetBoolSetting(settingPath, false);
		}

		public static void SetBoolSetting(string settingPath, bool value)
		{
			// The Settings class already implements the singleton pattern. There is no free constructor available.
			Settings settings = new Settings();

			// With 2.7 this function throws if the setting does not exist or cannot be changed ...
			settings.SetBoolSetting(settingPath, value, 0);
		}

		public static bool ExistDataSourceScheme(string schemeName)
		{
			bool retVal = false;

			System.Collections.Specialized.StringCollection subentries = new System.Collections.Specialized.StringCollection();

			Quadato.DorvaLix.Base.SettingNode psdSchemes = new Quadato.DorvaLix.Base.SettingNode("USER.PartSelectionGui.DataSourceScheme");
			psdSchemes.GetListOfNodes(ref subentries, false);

			foreach (string entry in subentries)
			{
				if (entry == schemeName)
				{
					retVal = true;
					break;
				}
			}

			return retVal;
		}

		public static void AddDataSourceScheme(string schemeContent)
		{
			// replace scheme in current version
			Quadato.DorvaLix.Base.Settings settings = new Quadato.DorvaLix.Base.Settings();

			// save scheme for import
			string tempFileName = System.IO.Path.GetTempPath() + "\\PSd.temp.xml";

			try
			{
				var sw = new System.IO.StreamWriter(tempFileName);
				sw.Write(schemeContent);
				sw.Close();

				// import scheme for current version
				settings.ReadSettings(tempFileName);

				// remove temp file
				FileInfo file2 = new FileInfo(tempFileName);
				file2.Delete();
			}
			catch (Exception exc)
			{
				EMessageBox.ShowError(null, exc.Message, Resources.ErrorTitle);

				// try to delete it
				try
				{
					FileInfo file = new FileInfo(tempFileName);
					if (file.Exists)
					{
						file.Delete();
					}
				}
				catch (Exception exc2)
				{
					EMessageBox.ShowError(null, exc2.Message, Resources.ErrorTitle);
				}
			}
		}
	}
}
