/*
 * Tests for the data portal add-ins: login, import and diff callbacks, uploads, the local part
 * check, manifest loading, item downloads, URL queries, message and version documents, the async
 * downloader, part updates and DXF import. The shared fixture builds a portal folder holding one
 * user, two item files and manifest "m1". The manifest's sizes and MD5 checksums are computed from
 * the same bytes the server serves. It also points the data folders and an empty parts database
 * into the temp root. Portal session, settings and the server's request log persist across tests,
 * so tests log in again and compare request counts instead of assuming a fresh state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DataPortalServer;
using LorroVo.Utils;
using LorroVo.Utils.AsyncDownloader;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.MasterData;
using Quadato.HostRunner;
using Quadato.QuariLio.EData;
using Quadato.SOA.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataPortal.Tests
{
    /// <summary>The host runner with 019 and 028 loaded, the replacement portal (user anna/secret) and the host's settings.</summary>
    public class PortalFixture : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "dp-tests-" + Guid.NewGuid().ToString("N"));
        public readonly PortalServer Server;
        public readonly Runner Runner;
        public readonly StringWriter Output = new StringWriter();
        /// <summary>
        /// The part document is both served by the portal and compared byte for byte after a
        /// download, so it carries unique id U1 for the import and diff tests.
        /// </summary>
        public readonly byte[] PartXml = Encoding.UTF8.GetBytes("<partsmanagement><part P_ARTICLE_PARTNR=\"P1\" P_ARTICLE_UNIQUEID=\"U1\"/></partsmanagement>");
        public readonly byte[] Picture = Encoding.UTF8.GetBytes("picture bytes");

        public PortalFixture()
        {
            Directory.CreateDirectory(Path.Combine(Root, "portal", "manifests"));
            Directory.CreateDirectory(Path.Combine(Root, "portal", "items"));
            File.WriteAllText(Path.Combine(Root, "portal", "users.txt"), "anna\tsecret\n");
            File.WriteAllBytes(Path.Combine(Root, "portal", "items", "p1.part.xml"), PartXml);
            File.WriteAllBytes(Path.Combine(Root, "portal", "items", "p1.jpg"), Picture);
            // Manifest m1 has one package, P1, with a part document and a picture. Each item's
            // size and checksum come from Item applied to the served bytes.
            File.WriteAllText(Path.Combine(Root, "portal", "manifests", "m1"), "<manifest><packages><package key=\"P1\" p8partnr=\"P1\"><items>"
                + Item("p1.part.xml", "partxml", PartXml) + Item("p1.jpg", "picture", Picture) + "</items></package></packages></manifest>");
            Server = new PortalServer(Path.Combine(Root, "portal"));
            Environment.SetEnvironmentVariable("QUADATO_SETTINGS", Path.Combine(Root, "settings.txt"));
            var settings = new Settings();
            settings.SetStringSetting(SettingsPaths.SETTING_BASEURL, Server.BaseUrl, 0);
            settings.SetStringSetting(SettingsPaths.SETTING_TIMEOUT, "10", 0);
            // With automatic start off, the async downloader test starts downloading itself
            // through the start action.
            settings.SetBoolSetting(SettingsPaths.SETTING_ASYNC_DOWNLOADER_START_AUTOMATICALLY, false, 0);
            settings.SetStringSetting("USER.SYSTEM.GUI.LANGUAGE", "en_US", 0);
            settings.SetStringSetting("USER.TRANSLATE.DISPLAYED_LANGUAGE", "##_##", 0);
            // Part documents and pictures map to xml and img under Root; the import test places a
            // picture in img ahead of time.
            settings.SetStringSetting("USER.PATHMAP.MD_XML", Path.Combine(Root, "xml"), 0);
            settings.SetStringSetting("USER.PATHMAP.MD_IMG", Path.Combine(Root, "img"), 0);
            // An empty file is created at the database path before the setting names it.
            File.WriteAllText(Path.Combine(Root, "parts.mdb"), "");
            settings.SetStringSetting("USER.PartsManagementGui.Database", Path.Combine(Root, "parts.mdb"), 0);
            Runner = new Runner(Output);
            Runner.Load(typeof(EDataAddIn).Assembly.Location);
            Runner.Load(typeof(Manifest).Assembly.Location);
            Runner.Init();
        }

        public static string Item(string locator, string type, byte[] data)
        {
            // Lowercase hex with two digits per byte, so an MD5 checksum is 32 characters;
            // filesize is the byte count. For example, "picture bytes" gives filesize="13".
            string md5 = string.Concat(MD5.Create().ComputeHash(data).Select(b => b.ToString("x2")));
            return "<item locator=\"" + locator + "\" type=\"" + type + "\" filesize=\"" + data.Length + "\" checksum=\"" + md5 + "\"/>";
        }

        /// <summary>Runs a call through the runner; returns the parameters it printed.</summary>
        public string Run(string call)
        {
            int start = Output.ToString().Length;
            Runner.Run(call);
            return Output.ToString().Substring(start);
        }

        public void Login(string password)
        {
            // The part selection is started after every login attempt, including failed ones, so
            // later calls read whichever session the last attempt left.
            Run("EDataLoginUserAction /Username:anna /Password:" + password);
            Run("StartEDataPartSelection /Modus:Selection");
        }

        /// <summary>The local parts database holds P1 with that unique id.</summary>
        public void LocalPart(string uniqueId)
        {
            string file = Path.Combine(Root, "local.part.xml");
            // Writes P1 with the given unique id and imports it with create-or-update keyed on the
            // unique id. This lets tests make the local part match the portal's U1 or differ from
            // it, as U0 does.
            File.WriteAllText(file, "<partsmanagement><part P_ARTICLE_PARTNR=\"P1\" P_ARTICLE_UNIQUEID=\"" + uniqueId + "\"/></partsmanagement>");
            new MDPartsManagement().ImportParts(file, "", MDPartsManagement.ImportMode.CreateNewOrUpdate, false, MDPartsManagement.ImportIdentifier.UniqueID, "");
        }

        public void Dispose()
        {
            Runner.Exit();
            Server.Dispose();
        }
    }

    /// <summary>The user's confirmation of the import dialog (WPF does not run here): OK with the settings' defaults.</summary>
    class ConfirmImport : IEplAction
    {
        /// <summary>
        /// Registered under the dialog's action name, so the import reads DialogModalResult "1" as
        /// OK.
        /// </summary>
        public bool Execute(ActionCallingContext ctx) { ctx.AddParameter("DialogModalResult", "1"); return true; }
        public bool OnRegister(ref string Name, ref int Ordinal) { Name = "WPFImportConfirmDialog"; return true; }
        public void GetActionProperties(ref ActionProperties actionProperties) { }
    }

    public class DataPortalTests : IClassFixture<PortalFixture>
    {
        private readonly PortalFixture f;

        public DataPortalTests(PortalFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void LoginSucceedsWithTheRightPasswordOnly()
        {
            f.Login("secret");
            // GetEDataLoginAction prints its parameters, and the test checks the success flag, the
            // session id and the version in that text.
            string result = f.Run("GetEDataLoginAction /Login:1");
            Assert.Contains("LoginSuccessful = 1", result);
            Assert.Contains("SessionId = " + PortalLogin.getSessionId(), result);
            Assert.NotEmpty(PortalLogin.getSessionId());
            Assert.Contains("EDPVersion = 2.9.0.1", result);
            // HostAction.Log records host action calls; the web view must have been opened with
            // the session id in its URL.
            Assert.Contains(HostAction.Log, l => l.StartsWith("EDPWebViewPartSelection") && l.Contains("PHPSESSID=" + PortalLogin.getSessionId()));

            f.Login("wrong");
            // After a wrong password the flag reads 0 and the stored result is the string "false".
            Assert.Contains("LoginSuccessful = 0", f.Run("GetEDataLoginAction /Login:1"));
            Assert.Equal("false", PortalLogin.getResult());
        }

        [Fact]
        public void ImportPartCallbackLandsFilesInTheDataFoldersAndImportsThePart()
        {
            f.Login("secret");
            // Without this registration the import would need a WPF dialog, which cannot run in
            // this test process.
            ActionManager.Register("WPFImportConfirmDialog", new ConfirmImport());
            string picture = Path.Combine(f.Root, "img", "p1.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(picture));
            File.WriteAllBytes(picture, f.Picture);          // already there with the same checksum: not fetched again
            // The server's request list grows across tests, so only the requests made after this
            // point are examined.
            int before = f.Server.Requests.Count;

            // The link names manifest m1, part P1 and the current session, as a portal page would
            // send them.
            f.Run("EDataActionEqXHandler_api-importPart /Link:" + f.Server.BaseUrl + "portal.php?action=api-importPart&manifest=m1&partnr=P1&PHPSESSID=" + PortalLogin.getSessionId());

            var requests = f.Server.Requests.Skip(before).ToList();
            Assert.Contains("item-get manifest", requests);
            Assert.Contains("item-get partxml", requests);
            Assert.DoesNotContain("item-get picture", requests);
            // Asks PackageItem for the target path from type and locator rather than building it
            // by hand, so the check follows the same mapping as the import.
            string partXml = new PackageItem { Type = "partxml", Locator = "p1.part.xml" }.TargetFilePath;
            Assert.True(File.Exists(partXml), partXml);
            var search = new MDPartsDatabaseItemPropertyList { ARTICLE_PARTNR = "P1" };
            // The part must now be in the local database with the portal's unique id U1.
            Assert.Equal("U1", new MDPartsManagement().OpenDatabase().GetParts(search).Single().Properties.ARTICLE_UNIQUEID);
        }

        [Fact]
        public void UploadFileActionStoresTheFileOnThePortal()
        {
            f.Login("secret");
            string json = Path.Combine(f.Root, "parts.json");
            File.WriteAllText(json, "[{\"partnr\":\"P1\"}]");

            Assert.Contains("EDataUploadFileAction -> True", f.Run("EDataUploadFileAction /FILEPATH:" + json));

            // The last upload stored for the session must be the file's exact contents.
            Assert.Equal("[{\"partnr\":\"P1\"}]", f.Server.Uploads(PortalLogin.getSessionId()).Last());
        }

        [Fact]
        public void LocalPartCheckUploadsTheChecksumListAndStoresTheDataVersion()
        {
            // The data version is appended as "ldv"; the refused call uses 41 and the accepted one
            // 42.
            string call = "EDataActionEqXHandler_api-startlocalpartcheck /Link:" + f.Server.BaseUrl + "portal.php?action=api-startlocalpartcheck&ldv=";
            f.LocalPart("U1");
            f.Login("wrong");
            f.Run(call + "41");
            Assert.Empty(f.Server.Uploads(PortalLogin.getSessionId()));     // refused: the session is not logged in

            f.Login("secret");
            f.Run(call + "42");

            string zip = Path.Combine(f.Root, "ldv.zip"), folder = Path.Combine(f.Root, "ldv");
            // ISO-8859-1 maps each character code 0–255 to the same byte value, so the upload text
            // turns back into the zip's bytes.
            File.WriteAllBytes(zip, Encoding.GetEncoding("iso-8859-1").GetBytes(f.Server.Uploads(PortalLogin.getSessionId()).Last()));
            ZipFile.ExtractToDirectory(zip, folder);
            Assert.Contains("P_ARTICLE_PARTNR=\"P1\"", File.ReadAllText(Path.Combine(folder, "parts.xml")));
            // Only the accepted call's version, 42, must be stored; the refused 41 must not be.
            Assert.Equal("42", new Settings().GetStringSetting("USER.QuariLio.EData.EdpDataVersion", 0));
        }

        [Fact]
        public void ShowDiffsHandsTheComparisonToThePageScript()
        {
            f.Login("secret");
            // The local copy of P1 gets unique id U0 while the portal's copy has U1, so exactly
            // that property differs.
            f.LocalPart("U0");

            f.Run("EDataActionEqXHandler_api-showdiffs /Link:" + f.Server.BaseUrl + "portal.php?action=api-showdiffs&manifest=m1&partnr=P1&p8partnr=P1&PHPSESSID=" + PortalLogin.getSessionId());

            // The differing property maps to its local value first and the portal value second,
            // and the page script also receives the part number.
            Assert.Equal("EDPWebViewBarCallJSAction JSCODE=showPartComparsion(JSON.stringify({\"P_ARTICLE_UNIQUEID\":[\"U0\",\"U1\"]}), 'P1');", HostAction.Log.Last());
        }

        [Fact]
        public void ImportOfAnUnknownManifestFailsWithThePortalsMessage()
        {
            f.Login("secret");
            var proxy = new EDataPortalProxy(f.Server.BaseUrl + "portal.php");
            proxy.setPhpSessId(PortalLogin.getSessionId());
            // The portal has no manifest "nosuch", so the import request must return false.
            Assert.False(proxy.handleImportRequest(proxy.EDataManifestStore.getManifestUrl("nosuch")));
        }

        [Fact]
        public void LoadManifestRejectsAPackageThatIsAMessageDocument()
        {
            string file = Path.Combine(f.Root, "remote.manifest.xml");
            File.WriteAllText(file, "<manifest><packages><package manifest=\"pk\" key=\"P9\"/></packages></manifest>");
            var ec = new ExceptionCollector("test");
            var manifest = new Manifest();
            // a store without a logged-in session: the portal answers with a message document
            int files = manifest.loadManifest(new EDataManifestStore(f.Server.BaseUrl + "portal.php", "nosession"), file, ec, null);
            // Nothing is downloaded, exactly one error is collected, and the package is kept but
            // with an empty item list.
            Assert.Equal(0, files);
            Assert.Equal(1, ec.count());
            Assert.Empty(manifest.ManifestPackages.Single().Items);
        }

        [Fact]
        public void ItemDownloadWithoutAProgressBarStoresTheFile()
        {
            f.Login("secret");
            var store = new EDataManifestStore(f.Server.BaseUrl + "portal.php", PortalLogin.getSessionId());
            string target = Path.Combine(f.Root, "noprogress.part.xml");
            // A null progress bar and both flags false; the downloaded file must match the served
            // bytes exactly.
            store.getManifestItem(target, new PackageItem { Type = "partxml", Locator = "p1.part.xml" }, "P1", null, false, false);
            Assert.Equal(f.PartXml, File.ReadAllBytes(target));
        }

        [Fact]
        public void RawQueryEndsBeforeTheFragment()
        {
            // The fragment "#top=1" follows the last parameter, so partnr must read "P1" and not
            // "P1#top=1".
            var query = new UrlQuery(new Uri("http://host/portal.php?action=api-showdiffs&partnr=P1#top=1"), false);
            Assert.Equal("P1", query.getValue("partnr"));
        }

        [Fact]
        public void MessageAndVersionDocumentsAreRead()
        {
            string file = Path.Combine(f.Root, "message.xml");
            File.WriteAllText(file, "<indoc><message type=\"error\">no such part</message></indoc>");
            var message = new XmlMessage(file, true, "url");
            Assert.True(message.HasMessage);
            Assert.Equal("no such part", message.Message);
            // A file that does not exist is also reported as a message.
            Assert.True(new XmlMessage(Path.Combine(f.Root, "missing.xml"), true, "url").HasMessage);

            string version = "<indoc><info.version name=\"edp\"><info.major>3</info.major><info.minor>1</info.minor><info.patchlevel>0</info.patchlevel><info.buildlevel>7</info.buildlevel></info.version>"
                + "<info.version name=\"edpp\"><info.major>1</info.major><info.minor>1</info.minor></info.version></indoc>";
            var xmlVersion = new XmlVersion(version, true);
            // The version is built from the "edp" element's four parts in the order major, minor,
            // patch level, build level.
            Assert.Equal("3.1.0.7", xmlVersion.Version);
            // checkVersion is compared against the "edpp" element, 1.1: asking for 1.1 passes and
            // 1.2 fails.
            Assert.True(xmlVersion.checkVersion(1, 1));
            Assert.False(xmlVersion.checkVersion(1, 2));     // a client newer than the portal's protocol
            // A document without version elements is not OK.
            Assert.False(new XmlVersion("<indoc/>", true).OK);
        }

        [Fact]
        public void AsyncDownloaderCompletesATwoFilePackage()
        {
            f.Login("secret");
            var package = new Package { Key = "P1" };
            package.Items.Add(new PackageItem { Type = "document", Locator = "p1.part.xml", Filesize = f.PartXml.Length.ToString() });
            package.Items.Add(new PackageItem { Type = "document", Locator = "p1.jpg", Filesize = f.Picture.Length.ToString() });
            var store = new EDataManifestStore(f.Server.BaseUrl + "portal.php", PortalLogin.getSessionId());
            // Download links come from the store for the current session, since the package is
            // built here rather than read from a manifest.
            foreach (PackageItem item in package.Items)
                item.DownloadLink = store.getManifestItemDownloadLink(item, "P1");
            var manifest = new Manifest();
            manifest.ManifestPackages.Add(package);
            var block = new ContextParameterBlock();
            // The start action finds the manifest under the context key "Manifest".
            block.Set("Manifest", manifest);
            var ctx = new ActionCallingContext();
            ctx.SetContextParameter(block);

            Assert.True(new CommandLineInterpreter().Execute("EDPStartAsyncDownloadAction", ctx));

            AsyncDownloader downloader = EDPStartAsyncDownloadAction.Downloader;
            // Polls at most 200 times every 100 ms, about 20 seconds, before the assertions
            // decide.
            for (int i = 0; i < 200 && !downloader.ReadyToImport; i++)
                Thread.Sleep(100);
            Assert.True(downloader.ReadyToImport);
            Assert.Equal("2/2", downloader.FilesLeft);
            // Items[1] is the picture, so its downloaded file must equal the picture bytes.
            Assert.Equal(f.Picture, File.ReadAllBytes(package.Items[1].DownloadedFilePath));
        }

        [Fact]
        public void UpdatePartsPrintsThePartNumbersItImported()
        {
            // The portal's m1 manifest is copied under the name "localparts", overwriting any
            // earlier copy.
            File.Copy(Path.Combine(f.Root, "portal", "manifests", "m1"), Path.Combine(f.Root, "portal", "manifests", "localparts"), true);
            string json = Path.Combine(f.Root, "local.json");
            File.WriteAllText(json, "[{\"partnr\":\"P1\"}]");
            // a runner process of its own: 019 keeps the portal session of this process's first login in static fields
            var start = new ProcessStartInfo(typeof(Runner).Assembly.Location, string.Join(" ", typeof(EDataAddIn).Assembly.Location,
                typeof(ActionProxy).Assembly.Location, "EDataLoginUserAction /Username:anna /Password:secret EDataUpdatePartsAction /FILEPATH:" + json))
            { UseShellExecute = false, RedirectStandardOutput = true };
            // The child gets the same settings file, so it talks to the same server and folders.
            start.EnvironmentVariables["QUADATO_SETTINGS"] = Path.Combine(f.Root, "settings.txt");
            using (Process runner = Process.Start(start))
                Assert.Contains("EDataUpdatePartsAction -> True\n  FILEPATH = " + json + "\n  string: P1\n", runner.StandardOutput.ReadToEnd());
        }

        [Fact]
        public void ImportDxfAddsItsPageToTheOpenProject()
        {
            string elk = Path.Combine(f.Root, "dxf.elk"), dxf = Path.Combine(f.Root, "plan.dxf");
            File.WriteAllText(elk, "");
            // One TEXT entity with group code 10 = 20 (x), group code 20 = 40 (y) and text "X1".
            File.WriteAllText(dxf, "0\nSECTION\n2\nENTITIES\n0\nTEXT\n10\n20\n20\n40\n1\nX1\n0\nENDSEC\n0\nEOF\n");
            Project project = new ProjectManager().OpenProject(elk);
            try
            {
                new ActionProxy().importDXF(dxf);

                Page page = project.Pages.Single();
                Assert.Equal("/666", page.Name);
                var text = (Text)page.AllPlacements.Single();
                Assert.Equal("X1", text.Contents);
                // The x value becomes 20 × 0.5 + 100 = 110, and the y value becomes 40 × 0.5 + 100
                // = 120.
                Assert.Equal(new PointD(110, 120), text.Location);   // scaled by 0.5, moved by 100
            }
            finally
            {
                // Closed in finally so a failed assertion does not leave this project open for
                // later tests.
                project.Close();
            }
        }
    }
}
