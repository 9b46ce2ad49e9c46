/*
 * Drives DownloadHelper, DownloadItem and several helpers end to end against package folders
 * written into a temporary root for each test. Each test instance points the download folder and
 * the MSIEXEC_LOG file into that root and puts the test binaries first on PATH, so installer calls
 * show up as lines in the log that tests read back; Dispose removes the root again. Server-backed
 * tests publish a folder through PackageServer and set the download source setting to its URL
 * before init. Registry tests create keys under HKLM and delete them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using DownloadServer;
using eDownloadManager;
using Microsoft.Win32;
using Quadato.Installer.Configurations;
using Xunit;

namespace DownloadManager.Tests
{
    public class DownloadManagerTests : IDisposable
    {
        /// <summary>
        /// pkgB lists CodeA among the codes it uses, which makes pkgA its dependency in the
        /// listing.
        /// </summary>
        const string CodeA = "{12345678-ABCD-EF01-2345-6789ABCDEF01}", CodeB = "{22222222-0000-0000-0000-000000000002}";
        /// <summary>
        /// The package descriptions carry an en-US attribute, and this culture picks that text.
        /// </summary>
        static readonly CultureInfo En = new CultureInfo("en-US");
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own root.
        /// </summary>
        readonly string m_sRoot = Path.Combine(Path.GetTempPath(), "dm-" + Guid.NewGuid().ToString("N"));
        readonly string m_sMsiLog;

        /// <summary>
        /// Runs once before the type is first used, so the log folder for all tests of the class
        /// lies under the temp path.
        /// </summary>
        static DownloadManagerTests()
        {
            // the log file (%PUBLIC%\QUADATO\Download) of the whole run
            Environment.SetEnvironmentVariable("PUBLIC", Path.Combine(Path.GetTempPath(), "DownloadManager.Tests"));
        }

        public DownloadManagerTests()
        {
            Directory.CreateDirectory(m_sRoot);
            m_sMsiLog = Path.Combine(m_sRoot, "msiexec.log");
            // Each test points the installer log at its own root, so reading it back sees only
            // that test's calls.
            Environment.SetEnvironmentVariable("MSIEXEC_LOG", m_sMsiLog);
            // the installer stand-in (stubs/MsiExec) lies beside the tests
            string sBin = AppDomain.CurrentDomain.BaseDirectory;
            // The StartsWith check stops repeated constructions from prefixing the same folder
            // onto PATH again.
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(sBin))
                Environment.SetEnvironmentVariable("PATH", sBin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            eDownloadManager.Properties.Settings.Default.DownloadFolder = Path.Combine(m_sRoot, "download");
        }

        public void Dispose()
        {
            // One recursive delete removes the server folder, the downloads and the log together.
            if (Directory.Exists(m_sRoot))
                Directory.Delete(m_sRoot, true);
        }

        // a package description and its package beside it, as the download server keeps them
        static void WritePackage(string sFolder, string sName, string sCode, string sVersion, string sTarget, string sUses, byte[] baPackage, string sCheckSum = null)
        {
            Directory.CreateDirectory(sFolder);
            File.WriteAllBytes(Path.Combine(sFolder, sName + ".msi"), baPackage);
            using (MD5 md5 = MD5.Create())
                sCheckSum = sCheckSum ?? BitConverter.ToString(md5.ComputeHash(baPackage)).Replace("-", "");
            // Placeholders: {0} name, {1} product code, {2} version, {3} target system, {4} used
            // product codes, {5} checksum, {6} byte length of the package.
            File.WriteAllText(Path.Combine(sFolder, sName + ".xml"), string.Format(
                "<Package><Info Name=\"ProductName\">{0}</Info><Info Name=\"PackageName\">{0}.msi</Info><Info Name=\"ProductCode\">{1}</Info>" +
                "<Info Name=\"ProductCodesUsed\">{4}</Info><Info Name=\"ProductVersion\">{2}</Info><Info Name=\"TargetSystem\">{3}</Info>" +
                "<Info Name=\"StandAllone\">true</Info><Info Name=\"CheckSum\">{5}</Info><Info Name=\"FileSize\">{6}</Info>" +
                "<Info Name=\"InfoUrl\">http://help.example/{0}</Info><Info Name=\"Description\" en-US=\"{0} for de-DE\" /></Package>",
                sName, sCode, sVersion, sTarget, sUses, sCheckSum, baPackage.Length));
        }

        DownloadHelper InitFromServer(PackageServer server, DownloadItemActions action)
        {
            // init is handed the value read back from the settings, so this indexer write must
            // come before it.
            eDownloadManager.Properties.Settings.Default["QuadatoDownloadSource"] = server.Url;
            DownloadHelper dh = new DownloadHelper(null);
            // Uses the helper's own download folder and the configured version filter, with
            // English for the descriptions.
            dh.init(eDownloadManager.Properties.Settings.Default.QuadatoDownloadSource, DownloadHelper.GetDownloadFolder(),
                eDownloadManager.Properties.Settings.Default.VersionFilter, action, En);
            return dh;
        }

        string ServerFolderWithTwoPackages(string sChecksumB = null)
        {
            string sFolder = Path.Combine(m_sRoot, "server");
            WritePackage(sFolder, "pkgA", CodeA, "2.9.4.100", "Win32", "", Encoding.ASCII.GetBytes("package A"));
            WritePackage(sFolder, "pkgB", CodeB, "3.0.1.7", "x64", CodeA, Encoding.ASCII.GetBytes("package B bytes"), sChecksumB);
            return sFolder;
        }

        [Fact]
        public void Init_ListsTheServersPackagesWithTheirDependencies()
        {
            using (PackageServer server = new PackageServer(ServerFolderWithTwoPackages()))
            {
                DownloadHelper dh = InitFromServer(server, DownloadItemActions.DOWNLOAD);

                Assert.False(dh.Errors);
                Assert.Equal(new[] { "pkgB", "pkgA" }, dh.Items.Select(di => di.Name));
                DownloadItem diB = dh.Item(string.Format("{0};3.0.1.7;{1}", CodeB, CodeA));
                // GetItems on pkgB's id returns the one package it uses, pkgA.
                Assert.Equal("pkgA", dh.GetItems(diB.Id).Single().Name);
                // FullPath joins the server URL and the package name taken from the description.
                Assert.Equal(server.Url + "pkgB.msi", diB.FullPath);
                Assert.Equal("http://help.example/pkgB", dh.GetHelpInfoTarget("3.0.1.7-pkgB"));
            }
        }

        [Fact]
        public void Init_UnreachableServer_IsAnError()
        {
            // Port 1 on loopback normally has no listener, so the listing request fails and init
            // returns false.
            eDownloadManager.Properties.Settings.Default["QuadatoDownloadSource"] = "http://127.0.0.1:1/";
            DownloadHelper dh = new DownloadHelper(null);
            Assert.False(dh.init(eDownloadManager.Properties.Settings.Default.QuadatoDownloadSource, m_sRoot, new StringCollection(), DownloadItemActions.DOWNLOAD, En));
            Assert.True(dh.Errors);
        }

        [Fact]
        public void CopyTo_KeepsTheItemsOfTheVersionAndTargetSystem()
        {
            using (PackageServer server = new PackageServer(ServerFolderWithTwoPackages()))
            {
                DownloadHelper dh = InitFromServer(server, DownloadItemActions.DOWNLOAD);
                DownloadHelper dhByVersion = new DownloadHelper(null), dhByTarget = new DownloadHelper(null);
                dh.CopyTo(dhByVersion, new StringCollection { "2.9.4|Win32" }, string.Empty);
                // With an empty version filter and target x64, only pkgB is kept.
                dh.CopyTo(dhByTarget, new StringCollection(), "x64");

                Assert.Equal("pkgA", dhByVersion.Items.Single().Name);
                Assert.Equal("pkgB", dhByTarget.Items.Single().Name);
                // The copied item has not been downloaded, so its status reads Not downloaded.
                Assert.Equal("Not downloaded", dhByTarget.Items.Single().Status);
            }
        }

        [Fact]
        public void CopyItems_KeepsAVerifiedDownloadAndRefusesACorruptOne()
        {
            // pkgB is published with a fixed checksum that does not match its bytes, so its
            // download must fail verification.
            using (PackageServer server = new PackageServer(ServerFolderWithTwoPackages("00112233445566778899AABBCCDDEEFF")))
            {
                DownloadHelper dh = InitFromServer(server, DownloadItemActions.DOWNLOAD);
                foreach (DownloadItem di in dh.Items)
                    di.IsSelected = true;
                // Both selected items are counted as items to download.
                Assert.Equal(2, dh.ItemsToDownload.Count);

                dh.CopyItems(DownloadItemActions.DOWNLOAD);

                string sFolder = DownloadHelper.GetDownloadFolder();
                // The failed check on pkgB sets Errors, while pkgA's package and description stay
                // in the download folder.
                Assert.True(dh.Errors);
                Assert.Equal("package A", File.ReadAllText(Path.Combine(sFolder, "pkgA.msi")));
                Assert.True(File.Exists(Path.Combine(sFolder, "pkgA.xml")));
                // The package that failed its check is not left in the download folder.
                Assert.False(File.Exists(Path.Combine(sFolder, "pkgB.msi")));
                // Statuses follow the listing order, pkgB first and then pkgA.
                Assert.Equal(new[] { "Not downloaded", "Downloaded" }, dh.Items.Select(di => di.Status));
            }
        }

        [Fact]
        public void InstallItems_FromAFolder_CallsTheInstallerWithThePackagesCommand()
        {
            string sFolder = ServerFolderWithTwoPackages();
            DownloadHelper dh = new DownloadHelper(null);
            // The source here is a plain folder that serves as both source and download folder,
            // with the INSTALL action.
            dh.init(sFolder, sFolder, new StringCollection(), DownloadItemActions.INSTALL, En);
            dh.Items.Single(di => di.Name == "pkgA").IsSelected = true;

            dh.InstallItems();

            // The log holds exactly one line: the arguments /i, the package path, INSTALLLEVEL=999
            // and /qb, without the program name.
            Assert.Equal(string.Format("/i {0} INSTALLLEVEL=999 /qb", Path.Combine(sFolder, "pkgA.msi")), File.ReadAllLines(m_sMsiLog).Single());
            Assert.Equal("Installed", dh.Items.Single(di => di.Name == "pkgA").Status);
        }

        [Fact]
        public void RemovePatch_ListsTheInstalledPatchAndCallsTheInstaller()
        {
            const string sPatch = "{AAAAAAAA-BBBB-CCCC-DDDD-EEEEEEEEEEEE}";
            // An Uninstall entry for CodeA with a display name and version is created next to the
            // patch key for the same product.
            string sUninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + CodeA;
            // Windows Installer keeps codes packed: each group reversed, the last two groups by byte pairs
            string sPatches = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\87654321DCBA10FE32547698BADCFE10";
            try
            {
                using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(sUninstall))
                {
                    rk.SetValue("Publisher", "QUADATO GmbH");
                    rk.SetValue("DisplayName", "Platform");
                    rk.SetValue("DisplayVersion", "2.9.4.100");
                }
                // The patch is registered under its packed code with a DisplayName, which becomes
                // the item's name.
                using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(sPatches + @"\Patches\AAAAAAAABBBBCCCCDDDDEEEEEEEEEEEE"))
                    rk.SetValue("DisplayName", "Hotfix 1");

                DownloadHelper dh = new DownloadHelper(null);
                dh.initRemovePatchList();
                DownloadItem diPatch = dh.Items.Single();
                Assert.Equal("Hotfix 1", diPatch.Name);
                diPatch.IsSelected = true;

                dh.RemovePatch();

                // The expected line uses the braced product and patch codes and is compared
                // without regard to case.
                Assert.Equal(string.Format("/I {0} MSIPATCHREMOVE={1} /qb", CodeA, sPatch), File.ReadAllLines(m_sMsiLog).Single(), ignoreCase: true);
            }
            finally
            {
                // false: the cleanup does not throw when a key was never created.
                Registry.LocalMachine.DeleteSubKeyTree(sUninstall, false);
                Registry.LocalMachine.DeleteSubKeyTree(sPatches, false);
            }
        }

        [Fact]
        public void DownloadItem_ReadsADescription()
        {
            // The {xml:ProductName:9,4} token takes 4 characters from index 9 of the ProductName:
            // "Language pack" gives "pack". The trailing de-DE comes out as German.
            string sXml = "<Package><Info Name=\"ProductName\">Language pack</Info><Info Name=\"ProductVersion\">2.9.4.100</Info><Info Name=\"FileSize\">10</Info>" +
                "<Info Name=\"Description\" en-US=\"{xml:ProductName:9,4} de-DE\" /></Package>";
            DownloadItem di = new DownloadItem(Path.Combine(m_sRoot, "lp.xml"), sXml, m_sRoot, new StringCollection(), DownloadItemActions.DOWNLOAD, En, Logging.Instance, null, string.Empty);

            Assert.Equal("pack German", di.Description);
            Assert.True(di.IsVersionGreater("2.9.4.200", di.Version));
            Assert.False(di.IsVersionGreater("2.10.0.1", di.Version));
            Assert.True(di.IsVersionEqualGreater(di.Version, new List<InstalledPlatform> { new InstalledPlatform { m_sMainVersion = "2.9.4", m_uiBuild = 100 } }));
        }

        [Fact]
        public void DownloadItem_WithoutSizeAndPackageIsEmpty()
        {
            string sXml = "<Package><Info Name=\"ProductName\">pkgC</Info><Info Name=\"PackageName\">pkgC.msi</Info><Info Name=\"ProductVersion\">2.9.4.100</Info></Package>";
            DownloadItem di = new DownloadItem(Path.Combine(m_sRoot, "pkgC.xml"), sXml, m_sRoot, new StringCollection(), DownloadItemActions.DOWNLOAD, En, Logging.Instance, null, string.Empty);

            // There is no FileSize entry and no package file in the root, and the length comes out
            // as 0.
            Assert.Equal(0, di.FileLength);
        }

        [Fact]
        public void DownloadItem_ToDownloadShowsItsDownloadStatus()
        {
            string sXml = "<Package><Info Name=\"ProductName\">pkgC</Info><Info Name=\"PackageName\">pkgC.msi</Info><Info Name=\"ProductVersion\">2.9.4.100</Info><Info Name=\"FileSize\">10</Info></Package>";
            DownloadItem di = new DownloadItem(Path.Combine(m_sRoot, "pkgC.xml"), sXml, m_sRoot, new StringCollection(), DownloadItemActions.DOWNLOAD, En, Logging.Instance, null, string.Empty);

            Assert.Equal("Not downloaded", di.Status);
        }

        [Fact]
        public void UninstallPatch_PassesTheUninstallStringWithoutTheInstallersName()
        {
            // Both spellings of the installer name, in different case, must be cut off before the
            // arguments are passed on.
            foreach (string sUninstall in new[] { "MsiExec.exe /I{0} MSIPATCHREMOVE={1} /qb", "msiexec /I{0} MSIPATCHREMOVE={1} /qb" })
                new DownloadItem(En, Logging.Instance, new Version(2, 9, 4, 100), "Win32", CodeA, CodeB, "2.9.4.100", "Hotfix 1", string.Format(sUninstall, CodeA, CodeB)).UninstallPatch();

            string sExpected = string.Format("/I{0} MSIPATCHREMOVE={1} /qb", CodeA, CodeB);
            // Two calls leave two identical log lines.
            Assert.Equal(new[] { sExpected, sExpected }, File.ReadAllLines(m_sMsiLog));
        }

        [Fact]
        public void ProxyHelper_UsesTheDecryptedPassword()
        {
            // The default proxy is shared by the whole process, so it is saved here and restored
            // in finally.
            IWebProxy proxyBefore = WebRequest.DefaultWebProxy;
            try
            {
                string sCipher;
                // The password is encrypted the way the test expects ProxyHelper to decrypt it:
                // TripleDES in ECB mode, keyed by the MD5 of a passphrase, then Base64.
                using (MD5 md5 = MD5.Create())
                using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider { Key = md5.ComputeHash(Encoding.UTF8.GetBytes("<PROXY_PASSWORD_KEY>")), Mode = CipherMode.ECB })
                {
                    byte[] baPlain = Encoding.UTF8.GetBytes("s3cret");
                    sCipher = Convert.ToBase64String(tdes.CreateEncryptor().TransformFinalBlock(baPlain, 0, baPlain.Length));
                }
                new ProxyHelper().SetProxyForApplication("127.0.0.1", 3128, "user", sCipher, "domain", false);

                // Reads back the credential that SetProxyForApplication installed on the default
                // proxy.
                NetworkCredential credential = WebRequest.DefaultWebProxy.Credentials.GetCredential(new Uri("http://127.0.0.1:3128/"), "Basic");
                Assert.Equal("s3cret", credential.Password);
                Assert.Equal(new Uri("http://127.0.0.1:3128/"), ((WebProxy)WebRequest.DefaultWebProxy).Address);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxyBefore;
            }
        }

        [Fact]
        public void LanguageTables_BuildWithTheFileNames()
        {
            Assert.Equal("de-DE", LanguageTables.sLanguageName(LanguageTables.sQuadatoLanguage("2055"), true));
            Assert.Equal("Projects", LanguageTables.sTranslate("1033", EnumNames.FileType.Projects));
        }

        [Fact]
        public void LanguageTables_ALanguageWithoutATableHasNoTranslation()
        {
            Assert.Null(LanguageTables.sTranslate("1099", EnumNames.FileType.Projects));
        }

        [Fact]
        public void Filter_AProductListedAgainWithoutAVersionKeepsItsVersions()
        {
            // The second, bare entry must not drop the 2.1 version gathered from the first;
            // looking up "FOO" shows that names match regardless of case.
            Filter filter = new Filter(new StringCollection { "Foo;2.1", "Foo" });
            Assert.Equal(new[] { "2.1" }, filter.Versions("FOO").Cast<string>());
        }

        [Fact]
        public void SortedObservableCollection_ClearNotifiesTheCount()
        {
            var items = new SortedObservableCollection<int>();
            items.Add(1);
            var changed = new List<string>();
            // The handler is attached after Add, so only the events raised by Clear are recorded.
            items.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            items.Clear();
            Assert.Contains("Count", changed);
        }
    }
}
