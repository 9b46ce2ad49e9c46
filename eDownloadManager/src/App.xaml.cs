/*
 * Start of the download manager: turns the "/key:value" arguments into the dictionary the main
 * window reads (lower-case keys), lists the installed platforms and languages and shows the window.
 */
using System.Collections.Generic;
using System.Windows;

namespace eDownloadManager
{
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            Dictionary<string, string> dictArgs = new Dictionary<string, string>();
            foreach (string sArg in e.Args)
            {
                // Leading slashes and dashes are stripped and only the first colon splits, so
                // "/Source:C:\pkg" gives "source" mapped to "C:\pkg"; a bare "/silent" gets an
                // empty value, and a repeated key keeps the last value.
                string[] saArg = sArg.TrimStart('/', '-').Split(new char[] { ':' }, 2);
                dictArgs[saArg[0].ToLower()] = saArg.Length > 1 ? saArg[1] : string.Empty;
            }

            List<InstalledLanguage> installedLanguages = new List<InstalledLanguage>();
            List<InstalledPlatform> installedPlatforms = new List<InstalledPlatform>();
            foreach (string[] saProduct in Products.GetInstalledProducts())
            {
                string[] saVersion = saProduct[2].Split('.');
                if (saVersion.Length < 4)
                    continue;
                string sMainVersion = string.Format("{0}.{1}.{2}", saVersion[0], saVersion[1], saVersion[2]);
                uint uiBuild;
                uint.TryParse(saVersion[3], out uiBuild);
                installedPlatforms.Add(new InstalledPlatform { m_sMainVersion = sMainVersion, m_uiBuild = uiBuild });
                // Only products with a non-empty fifth field add a language, recorded against the
                // same main version as their platform.
                if (saProduct[4] != string.Empty)
                    installedLanguages.Add(new InstalledLanguage { m_sVersion = sMainVersion, m_sLanguageId = saProduct[4] });
            }

            MainWindow mainWindow = new MainWindow(dictArgs, installedLanguages, installedPlatforms, Logging.Instance);
            mainWindow.Show();
        }
    }
}
