/*
 * Runs xUnit tests of the EDP cloud add-in and the cloud solutions view against in-process portal
 * and identity servers held in static fields. The static constructor points the settings file and
 * the identity client folder at one temp root, sets the portal API URL and the XML path, and seeds
 * two parts and one app. Start loads one add-in assembly into a new runner per test, and SaveFile
 * stores bytes through FilesHandler under the shared Hash, so later imports find them. Because the
 * servers, settings and Hash are shared by all tests, parallel runs are turned off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using CloudPortalServer;
using IdentityServices;
using LorroVo.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.MasterData;
using Quadato.HostRunner;
using Quadato.IdentityClient;
using TestSupport;
using Quadato.IxmeZo.ECloudSolutionsView;
using Quadato.IxmeZo.EDPCloud;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EDPCloud.Tests
{
    public class EDPCloudTests
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "edpcloud-tests-" + Guid.NewGuid().ToString("N"));
        static readonly PortalServer Portal = new PortalServer();
        static readonly IdentityServicesServer Identity = new IdentityServicesServer();
        /// <summary>
        /// One hash for the whole run; every FilesHandler call uses it, so files saved by one call
        /// are found by the join, unzip and import calls.
        /// </summary>
        static readonly string Hash = Guid.NewGuid().ToString("N");

        static EDPCloudTests()
        {
            // settings, APPDATA, registry and the identity client's folder of the process
            Environment.SetEnvironmentVariable("QUADATO_SETTINGS", Path.Combine(Root, "settings.txt"));
            IdentityClientFolder.Prepare(Root);

            var settings = new Settings();
            settings.SetStringSetting("STATION.QuariLio.EDPCloud.ApiUrl", Portal.ApiUrl, 0);
            settings.SetStringSetting("USER.PATHMAP.MD_XML", Path.Combine(Root, "xml"), 0);
            // Part numbers map to part ids: P1 to 42 and P2 to 43; any other number is unknown to
            // the portal.
            Portal.Parts["P1"] = 42;
            Portal.Parts["P2"] = 43;
            // instCount 1 is the value a slot test relies on when a second slot holds the same
            // app.
            Portal.Apps.Add(new PortalServer.App { id = "edp", name = "Data Portal", module = "Eplan.IxmeZo.EDPCloud", url = "http://127.0.0.1/edp", instCount = 1 });
        }

        /// <summary>
        /// A new runner per call keeps each test's output in its own writer.
        /// </summary>
        static Runner Start(Type addIn, StringWriter output)
        {
            var runner = new Runner(output);
            runner.Load(addIn.Assembly.Location);
            runner.Init();
            return runner;
        }

        static string SaveFile(string type, string locator, byte[] data)
        {
            // The data is sent as a data URL, media type first and then base64, and the "data"
            // field of the JSON answer is returned.
            return (string)JObject.Parse(new FilesHandler().SaveBase64(Hash, type, locator, "data:application/octet-stream;base64," + Convert.ToBase64String(data)))["data"];
        }

        [Fact]
        public void CheckPartExistenceGivesThePartIdOfAKnownNumberAndZeroForAnUnknownOne()
        {
            var output = new StringWriter();
            // P1 is known and prints id 42, while NOPE is unknown and prints 0.
            Assert.True(Start(typeof(BasketHandler), output).Run("EDPCloudCheckPartExistenceAction /PARTNR1:P1 /PARTNR2:NOPE"));
            Assert.Contains("PARTID1 = 42", output.ToString());
            Assert.Contains("PARTID2 = 0", output.ToString());
        }

        [Fact]
        public void AddToBasketFailsWithoutATokenWithoutCrashingAndWithOneClearsTheBasketPageByPageAndAddsTheParts()
        {
            var output = new StringWriter();
            var runner = Start(typeof(BasketHandler), output);
            // With no token the action returns false, yet the output has no failure message, so
            // the missing token is handled rather than thrown.
            Assert.False(runner.Run("EDPCloudAddPartsToBasketAction /PARTID1:43 /StartDownload:0"));
            Assert.DoesNotContain("EDPCloudAddPartsToBasketAction failed", output.ToString());

            var service = EIdentityClientService.Instance.Value;
            Identity.Users.Add(new IdentityServicesServer.User { Sub = "s1", OrganizationId = "o1", RefreshToken = "r1", DisplayName = "A", Email = "a@example.org", CompanyName = "C" });
            Assert.True(service.InitIdentityClient("Client ID", ApplicationMode.Interactive, "en-US").IsSuccess);
            // Sign-in reads its result from this variable, which is cleared in finally so later
            // tests do not sign in by accident.
            Environment.SetEnvironmentVariable("EIC_SIGNIN_DATA", JsonConvert.SerializeObject(new AuthenticationData
            {
                StatusCode = IdentityStatusCode.Success, AccessToken = "t1", RefreshToken = "r1", IdentityToken = "i1", Sub = "s1", OrganizationId = "o1",
                IdentityServiceUrl = Identity.IdentityServiceUrl, ConfigurationServiceUrl = Identity.ConfigurationServiceUrl, ConfigurationServiceApiVersion = Identity.ApiVersion,
                Cookies = JsonConvert.SerializeObject(new List<Cookie> { new Cookie("idsrv", "x", "/", "127.0.0.1") }),
            }));
            try { Assert.True(service.Signin().IsSuccess); }
            finally { Environment.SetEnvironmentVariable("EIC_SIGNIN_DATA", null); }
            // The basket is filled with 250 entries, keys "1000" to "1249", all holding part 43,
            // while the Parts lock is held.
            lock (Portal.Parts)
                Portal.Baskets["t1"] = Enumerable.Range(1000, 250).Select(i => new KeyValuePair<string, string>(i.ToString(), "43")).ToList();

            Assert.True(runner.Run("EDPCloudAddPartsToBasketAction /PARTID1:42 /ClearBasket:1 /StartDownload:0"));
            // ClearBasket:1 removed all 250 old entries before adding 42, so only "42" remains.
            Assert.Equal(new[] { "42" }, Portal.Baskets["t1"].Select(i => i.Value));
        }

        [Fact]
        public void FilesHandlerJoinsPartsInOrderAndUnzipsUnderTheTempFolderAndRefusesPathsLeavingIt()
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry("big.txt").Open()))
                writer.Write(string.Concat(Enumerable.Range(0, 2000).Select(i => i + ",")));
            byte[] bytes = zip.ToArray();
            // A part size of length/11 + 1 gives at most 11 parts; for example, a length of 1100
            // gives size 101 and parts 0 to 10, since 10 × 101 = 1010 is below 1100 and 11 × 101 =
            // 1111 is not.
            int size = bytes.Length / 11 + 1;
            for (int part = 0; part * size < bytes.Length; part++)
                new FilesHandler().SaveBase64HashBased(Hash, "pack.zip.part." + (part + 1), "data:;base64," + Convert.ToBase64String(bytes.Skip(part * size).Take(size).ToArray()));

            string extracted = (string)JObject.Parse(new FilesHandler().JoinAndUnzipFilesHashBased(Hash, "pack.zip"))["data"];
            // The file is extracted to the temp folder under EDPADL and then the hash.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "EDPADL", Hash, "big.txt"), extracted);
            Assert.Equal(string.Concat(Enumerable.Range(0, 2000).Select(i => i + ",")), File.ReadAllText(extracted));

            // A locator climbing out with ../ gets an errors answer and no file is written above
            // the temp folder.
            Assert.NotNull(JObject.Parse(new FilesHandler().SaveBase64HashBased(Hash, "../../outside.txt", "data:;base64,QQ=="))["errors"]);
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "outside.txt")));
            var evil = new MemoryStream();
            using (var archive = new ZipArchive(evil, ZipArchiveMode.Create, true))
                archive.CreateEntry("../escaped.txt");
            new FilesHandler().SaveBase64HashBased(Hash, "evil.zip.part.1", "data:;base64," + Convert.ToBase64String(evil.ToArray()));
            var refused = JObject.Parse(new FilesHandler().JoinAndUnzipFilesHashBased(Hash, "evil.zip"));
            Assert.Equal("Part package is not valid. Please try again.", (string)refused["errors"][0]["message"]);
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "EDPADL", "escaped.txt")));
        }

        [Fact]
        public void FilesHandlerUnzipsFolderEntriesAndFilesInSubfolders()
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                // An explicit folder entry comes before the file in it; the returned path is the
                // file's, inside the docs folder.
                archive.CreateEntry("docs/");
                using (var writer = new StreamWriter(archive.CreateEntry("docs/a.txt").Open()))
                    writer.Write("A");
            }
            new FilesHandler().SaveBase64HashBased(Hash, "tree.zip.part.1", "data:;base64," + Convert.ToBase64String(zip.ToArray()));

            string extracted = (string)JObject.Parse(new FilesHandler().JoinAndUnzipFilesHashBased(Hash, "tree.zip"))["data"];
            Assert.Equal(Path.Combine(Path.GetTempPath(), "EDPADL", Hash, "docs", "a.txt"), extracted);
            Assert.Equal("A", File.ReadAllText(extracted));
        }

        [Fact]
        public void ManifestParserMarksItemsEqualNotEqualAndMissingAndRefusesAReadOnlyDatabase()
        {
            string xml = Path.Combine(Root, "import.xml");
            // The imported database holds P1 with checksum C1 and P2 with C2.
            File.WriteAllText(xml, "<partsmanagement><part P_ARTICLE_PARTNR=\"P1\" P_ARTICLE_EDP_CHECKSUM=\"C1\"/><part P_ARTICLE_PARTNR=\"P2\" P_ARTICLE_EDP_CHECKSUM=\"C2\"/></partsmanagement>");
            new MDPartsManagement().ImportParts(new ArrayList { xml }, "XPamImportXml", MDPartsManagement.ImportMode.CreateNewOrUpdate, false, MDPartsManagement.ImportIdentifier.File_Path, "");
            string local = Path.Combine(Root, "xml", "Data Portal", "P1.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(local, "<part/>");
            // The item checksum is taken from this local file, so the item counts as unchanged for
            // P1.
            string checksum = ChecksumHelper.getSingleton().getChecksum(new FileInfo(local));
            Func<string, string, string> package = (nr, sum) => "{PartNumber:'" + nr + "',CheckSum:'" + sum + "',Items:[{locator:'" + nr + ".xml',type:'partxml',name:'partxml',FileSize:7,CheckSum:'" + checksum + "'}]}";
            string manifest = "{Packages:[" + package("P1", "C1") + "," + package("P2", "C9") + "," + package("P3", "C3") + "]}";

            var items = JObject.Parse(new ManifestHandler().ParseManifest(manifest))["data"];
            // P1 with C1 matches the database, P2 is sent with C9 against the stored C2, and P3 is
            // not in the database at all.
            Assert.Equal(new[] { "existequal", "existnotequal", "notexist" }, items.Select(i => (string)i["status"]));

            // ReadOnly is static, so it is reset in finally to keep later tests writable.
            MDPartsDatabase.ReadOnly = true;
            try { Assert.Equal("Read only parts database is not allowed.", (string)JObject.Parse(new ManifestHandler().ParseManifest(manifest))["errors"][0]["message"]); }
            finally { MDPartsDatabase.ReadOnly = false; }
            // A package with no CheckSum and a picture item gives errors instead of statuses.
            Assert.NotNull(JObject.Parse(new ManifestHandler().ParseManifest("{Packages:[{PartNumber:'P1',Items:[{locator:'a',type:'picture',FileSize:1,CheckSum:'x'}]}]}"))["errors"]);
        }

        [Fact]
        public void PartsImporterImportsSavedPartFilesAndInsertDeviceNeedsThePartAndAnActiveProject()
        {
            SaveFile("partxml", "P5.part.xml", Encoding.UTF8.GetBytes("<partsmanagement><part P_ARTICLE_PARTNR=\"P5\"/></partsmanagement>"));
            // A second file that is not XML is saved for the failing import below.
            SaveFile("partxml", "bad.part.xml", Encoding.UTF8.GetBytes("not xml"));
            int finished = 0;
            EventHandler onFinished = (s, e) => finished++;
            // ImportFinished is static, so the handler is removed in finally; the count shows it
            // was raised once.
            PartsImporter.ImportFinished += onFinished;
            try { Assert.Equal("Finished", (string)JObject.Parse(new PartsImporter().ImportParts("{Hash:'" + Hash + "',Items:[{locator:'P5.part.xml',type:'partxml',name:'partxml'}]}"))["data"]); }
            finally { PartsImporter.ImportFinished -= onFinished; }
            Assert.Equal(1, finished);
            Assert.NotNull(new MDPartsManagement().OpenDatabase().GetPart("P5"));
            // An unparsable part file gives only the generic error message.
            Assert.Equal("Unknown error occurred.", (string)JObject.Parse(new PartsImporter().ImportParts("{Hash:'" + Hash + "',Items:[{locator:'bad.part.xml',type:'partxml'}]}"))["errors"][0]["message"]);

            // Returns the first error message that InsertDevice gives for the part number it is
            // passed.
            Func<string, string> insert = nr => (string)JObject.Parse(new PartsImporter().InsertDevice("{Hash:'" + Hash + "',PartNumber:'" + nr + "',Items:[{locator:'P5.part.xml',type:'partxml',name:'partxml'}]}"))["errors"][0]["message"];
            Assert.Equal("Part not found in database.", insert("P6"));
            // P5 exists after the import, so the next check, an open project, is what fails.
            Assert.Equal("No active project.", insert("P5"));
        }

        [Fact]
        public void SettingsHandlerGivesTheProtectedFieldsSchemeInTheGuiLanguageAndTheDatabaseState()
        {
            new Settings().SetStringSetting("USER.PartsManagementGui.FieldMapping.LastUsed", "S1", 0);
            // The name holds one text per language as language@text;, and the GUI language picks
            // the en_US text.
            new Settings().SetStringSetting("USER.PartsManagementGui.FieldMapping.S1.Name", "de_DE@Schema A;en_US@Scheme A;", 0);
            Assert.Equal("Scheme A", (string)JObject.Parse(new SettingsHandler().GetCurrentProtectedFieldsScheme())["data"]);
            Assert.Equal("Writable", (string)JObject.Parse(new SettingsHandler().GetPartsDatabaseState())["data"]);
        }

        [Fact]
        public void AppServiceListsAppsOfTheServiceKeepsSlotsAndHasNoAppsWhenTheServiceIsUnreachable()
        {
            // Nothing listens on port 1, so no app list is loaded and a slot has no address.
            new Settings().SetStringSetting("STATION.QuariLio.CloudSolutionsViewer.ServiceUrl", "http://127.0.0.1:1/apps", 0);
            Assert.Null(ECloudAppService.Apps);
            Assert.Null(ECloudAppService.GetAddress("ECloudSolutionsViewBar1"));

            new Settings().SetStringSetting("STATION.QuariLio.CloudSolutionsViewer.ServiceUrl", Portal.AppsUrl, 0);
            var app = new AppService();
            app.openApp("edp");
            Assert.Equal("Eplan.IxmeZo.EDPCloud", app.module);
            ECloudAppService.SetSlotData(app, "ECloudSolutionsViewBar1");
            Assert.Equal("http://127.0.0.1/edp", ECloudAppService.GetAddress("ECloudSolutionsViewBar1"));
            Assert.Equal("Data Portal", ECloudAppService.GetCaption("ECloudSolutionsViewBar1"));
            // The app allows one instance, so the first slot can load it and a second slot with
            // the same app cannot.
            Assert.True(ECloudAppService.CanLoadApp("ECloudSolutionsViewBar1"));
            ECloudAppService.SetSlotData(app, "ECloudSolutionsViewBar2");
            Assert.False(ECloudAppService.CanLoadApp("ECloudSolutionsViewBar2"));

            // The slot is saved to settings, cleared in memory, then restored from settings, which
            // brings the address back.
            ECloudAppService.SetSettings("ECloudSolutionsViewBar1");
            ECloudAppService.UndoSlotData("ECloudSolutionsViewBar1");
            Assert.Null(ECloudAppService.GetAddress("ECloudSolutionsViewBar1"));
            ECloudAppService.LoadSlotDataFromSettings("ECloudSolutionsViewBar1");
            Assert.Equal("http://127.0.0.1/edp", ECloudAppService.GetAddress("ECloudSolutionsViewBar1"));
        }

        [Fact]
        public void OpeningAnAppWhileTheServiceIsUnreachableGivesNoModule()
        {
            new Settings().SetStringSetting("STATION.QuariLio.CloudSolutionsViewer.ServiceUrl", "http://127.0.0.1:1/apps", 0);
            var app = new AppService();
            app.openApp("edp");
            Assert.Null(app.module);
        }

        [Fact]
        public void SetCloudStageActionOnlyTellsItIsNoLongerSupported()
        {
            // The action only reports that it is no longer supported and still returns true.
            Assert.True(Start(typeof(ECloudAppService), new StringWriter()).Run("SetCloudStageAction"));
        }

        [Fact]
        public void LinkParserTakesUrlWithItsOwnQueryAndThePartNumber()
        {
            const string link = "https://portal.example/x?action=api-placeDeviceFromUrl&url=https://shop.example/p?id=1&lang=en&partnr=AB%2012";
            // The url parameter keeps its own ?id=1&lang=en up to &partnr, and the part number is
            // URL-decoded, so %20 becomes a space.
            Assert.Equal("https://shop.example/p?id=1&lang=en", CustomUriParser.GetUrl(link));
            Assert.Equal("AB 12", CustomUriParser.GetPartNumber(link));
        }
    }
}
