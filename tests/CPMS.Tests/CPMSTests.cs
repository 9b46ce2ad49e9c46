/*
 * Tests the parts services against a local PartsServer that serves files from a temp root.
 * InsertPart and SelectPart download a part as an EDZ and import or reuse it in an open project.
 * The eStock actions are refused without a licence. EStockService is tested on collections, blob
 * uploads, downloads and user data. The static constructor runs once per class: it places the EDZ
 * fixture as part "g-100", writes the organization data into user.json, redirects the settings
 * file, starts the server with "page-token" and stores the server's URL under
 * EStockService.ServiceUrlSetting.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using CPMSServer;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.HostRunner;
using Quadato.IxmeZo.CPMSWebView;
using Quadato.ObsaDex.WPF.DB;
using Xunit;

namespace CPMS.Tests
{
    public class CPMSTests
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "cpms-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The fixture beside the test binaries holds the part ACME.100.
        /// </summary>
        static readonly string Edz = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ACME.100.edz");
        /// <summary>
        /// Shared by all tests, so counters such as BlobCount must be back to zero at the end of
        /// any test that creates blobs.
        /// </summary>
        static readonly PartsServer Server;

        static CPMSTests()
        {
            Directory.CreateDirectory(Path.Combine(Root, "parts"));
            File.Copy(Edz, Path.Combine(Root, "parts", "g-100.edz"));
            File.WriteAllText(Path.Combine(Root, "user.json"), "{organizationId:'6f1c6a52-0000-4000-8000-000000000001', organizationName:'Acme', role:'Admin', rights:['upload']}");
            Environment.SetEnvironmentVariable("QUADATO_SETTINGS", Path.Combine(Root, "settings.txt"));
            // Only "page-token" is accepted; the insert test uses "stale-token" to get a refused
            // download.
            Server = new PartsServer(Root, "page-token");
            new Settings().SetStringSetting(EStockService.ServiceUrlSetting, Server.BaseUrl, 0);
        }

        static Project OpenProject(string name)
        {
            // An empty .elk file gives OpenProject a file to open. The circuit page opened
            // afterwards supplies the open editor that the insert places into.
            File.WriteAllText(Path.Combine(Root, name + ".elk"), "");
            Project project = new ProjectManager().OpenProject(Path.Combine(Root, name + ".elk"));
            SelectionSet.Open(new Page(project, DocumentTypeManager.DocumentType.Circuit, new PagePropertyList()), false);
            return project;
        }

        [Fact]
        public void InsertImportsDownloadedPartAndPlacesItInTheOpenEditor()
        {
            Project project = OpenProject("Insert");
            // A snapshot of the temp folder's EDZ files, to prove later that the download was
            // deleted.
            string[] edzFiles = Directory.GetFiles(Path.GetTempPath(), "*.edz");
            // Set for this test and reset to null at its end, so later tests start without it.
            DialogManagerDB.SetSelectionSet("ActiveGED", new object());
            new CPMSPartService().InsertPart("g-100", "page-token", Server.BaseUrl);

            Assert.Contains(project.Articles, a => a.PartNr == "ACME.100");
            int articles = project.Articles.Length;
            string[] log = HostAction.Log.ToArray();
            // The import runs as a host action with the downloaded file, EDZ format, Modus=2 and
            // the project's database id. The insert action that follows names part ACME.100.
            Assert.Contains(log, l => l.StartsWith("XPartsManagementImport SourceFile=") && l.EndsWith(" Format=IXPartsImportExportEdz Modus=2 DatabaseId=" + project.DatabaseIdentifier));
            Assert.Contains("XDLInsertDeviceAction PartVariant=1 variant=0 MacroFuncType=0 ProjectId=" + project.DatabaseIdentifier + " PartNr=ACME.100", log);
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "*.edz").Except(edzFiles));   // the download is deleted

            // a refused download imports nothing and leaves the temp folder alone
            new CPMSPartService().InsertPart("g-100", "stale-token", Server.BaseUrl);
            // A refused download leaves the article count where it was.
            Assert.Equal(articles, project.Articles.Length);
            Assert.True(Directory.Exists(Path.GetTempPath()));
            DialogManagerDB.SetSelectionSet("ActiveGED", null);
        }

        [Fact]
        public void AnUnreadableDownloadLeavesNothingInTheTempFolder()
        {
            Project project = OpenProject("Unreadable");
            // An archive that cannot be unpacked is served as part "g-bad".
            File.WriteAllText(Path.Combine(Root, "parts", "g-bad.edz"), "no 7z archive");
            string[] before = Directory.GetFileSystemEntries(Path.GetTempPath());
            new CPMSPartService().InsertPart("g-bad", "page-token", Server.BaseUrl);

            Assert.Empty(project.Articles);
            // neither the download nor the folder it was to be unpacked into stays
            Assert.DoesNotContain(Directory.GetFileSystemEntries(Path.GetTempPath()).Except(before), e => Guid.TryParse(Path.GetFileNameWithoutExtension(e), out _));
        }

        [Fact]
        public void SelectFillsTheCallingContextWithThePartsProperties()
        {
            Project project = OpenProject("Select");
            // The article already carries the CPMS GUID "g-100", so SelectPart uses it instead of
            // importing the part again.
            var article = new Article(project, "ACME.100", "");
            article.Properties.ARTICLE_CPMS_GUID = "g-100";
            article.Properties[22003] = "Acme relay";
            var ctx = new Context();
            // The result keys are built as property id, this separator and the part's index from
            // 1, as in "22001|1".
            ctx.AddParameter("Separator", "|");

            new CPMSPartService().SelectPart("g-100", "page-token", Server.BaseUrl, ctx);

            Assert.Single(project.Articles);   // already in the project: not imported again
            string Get(string name) { string v = null; ctx.GetParameter(name, ref v); return v; }
            Assert.Equal("1", Get("count"));
            Assert.Equal("ACME.100", Get("22001|1"));
            Assert.Equal("1", Get("22002|1"));
            Assert.Equal("g-100", Get("22950|1"));
            Assert.Equal("Acme relay", Get("22003|1"));
        }

        [Fact]
        public void EStockActionsAreRefusedWithoutLicence()
        {
            var output = new StringWriter();
            var runner = new Runner(output);
            // registered as Runner.Load would (under Mono, Load stops at the WPF types of the assembly)
            foreach (IEplAction action in new IEplAction[] { new ESTOCKGetCollectionsAction(), new ESTOCKGetEntitiesAction(), new ESTOCKImportCollectionAction(), new ESTOCKUploadEdzFileAction(), new ESTOCKUserDataAction() })
                ActionManager.Register(action.GetType().Name, action);
            // Each of the four actions is refused; Run returns false.
            foreach (string action in new[] { "ESTOCKGetCollectionsAction", "ESTOCKGetEntitiesAction /Collection:c1", "ESTOCKImportCollectionAction /Collection:c1", "ESTOCKUploadEdzFileAction /edzFile:" + Edz })
                Assert.False(runner.Run(action));
            // The user data action runs but prints no organization, and the refused upload leaves
            // the fixture file in place.
            Assert.True(runner.Run("ESTOCKUserDataAction /getorganization"));
            Assert.DoesNotContain("OrganizationName", output.ToString());
            Assert.DoesNotContain("failed", output.ToString());
            Assert.True(File.Exists(Edz));
            runner.Exit();
        }

        [Fact]
        public void EStockUploadGoesThroughABlobIntoANewCollection()
        {
            EStockService service = EStockService.Create(RunningContext.Upload);
            string error = "";
            // The service returns the new id in quotes, so they are stripped.
            string collectionId = service.CreateNewCollectionAsync("Relays", ref error).Replace("\"", "");
            AnswerSASToken sas = service.GetSASToken(ref error);
            Assert.False(service.IsLocalConnection());
            Progress progress = null;
            string blobName = "", uri = "";
            Assert.True(service.CreateBlob(sas, ref progress, ref blobName, ref uri, ref error), error);
            byte[] data = File.ReadAllBytes(Edz);
            // The blob is filled in two blocks, the first 100 bytes and then the rest. The
            // collection must end up holding exactly the original bytes.
            service.AppendBlock(uri, ref progress, new ByteArrayContent(data, 0, 100), ref error);
            service.AppendBlock(uri, ref progress, new ByteArrayContent(data, 100, data.Length - 100), ref error);
            var result = new ResultInfo();
            service.UploadBlobToCollection(blobName, collectionId, ref progress, ref result, "src", 1, "en-US");

            Assert.Equal("", error + result.ErrorMessage);
            // The upload creates one part and two elements, and consumes the blob, so BlobCount
            // returns to 0.
            Assert.Equal((1L, 2L), (result.createdParts, result.createdElements));
            Assert.Equal(0, Server.BlobCount);
            Assert.Equal(data, Server.Collections.Single(c => c.Id == collectionId).Edz);

            // an upload that is no EDZ reports the service's error; a blob left behind is deleted
            Assert.True(service.CreateBlob(sas, ref progress, ref blobName, ref uri, ref error));
            service.AppendBlock(uri, ref progress, new ByteArrayContent(new byte[] { 1, 2, 3 }), ref error);
            // Three bytes are not an EDZ, so the service's error lands in ErrorMessage.
            service.UploadBlob(blobName, ref progress, ref result, "src", 1, "en-US");
            Assert.NotEqual("", result.ErrorMessage);
            // A fresh blob that is never uploaded is removed by DeleteBlob, which brings the count
            // back to 0.
            Assert.True(service.CreateBlob(sas, ref progress, ref blobName, ref uri, ref error));
            service.DeleteBlob(blobName);
            Assert.Equal(0, Server.BlobCount);
        }

        [Fact]
        public void EStockListsCollectionsAndEntitiesAndDownloadsChangedCollections()
        {
            EStockService service = EStockService.Create(RunningContext.Default);
            string error = "";
            string collectionId = service.CreateNewCollectionAsync("Motors", ref error).Replace("\"", "");
            var result = new ResultInfo();
            service.UploadToEStock(File.ReadAllBytes(Edz), collectionId, null, ref result, true, "en-US");

            Assert.Contains(service.GetCollections(ref error), c => c.Id == collectionId && c.Name == "Motors");
            // The entities of a collection are listed by part number.
            Assert.Equal(new[] { "ACME.100" }, service.GetCollectionEntitiesAsync(collectionId, ref error));
            Progress progress = null;
            // Without a date, the whole collection is downloaded to a file equal to the uploaded
            // EDZ. The test deletes that file itself.
            string file = service.DownloadPartsPartial(collectionId, ref progress, ref result, "en-US");
            Assert.Equal(File.ReadAllBytes(Edz), File.ReadAllBytes(file));
            File.Delete(file);
            string lastModified = service.GetCollectionLastModifiedDate(collectionId);
            Assert.Equal("", service.DownloadPartsPartial(collectionId, lastModified, ref progress, ref result, "en-US"));   // unchanged since
            Assert.Equal("", error + result.ErrorMessage);

            // An unknown collection gives null and an error containing "no collection".
            Assert.Null(service.GetCollectionEntitiesAsync("no-such", ref error));
            Assert.Contains("no collection", error);
        }

        [Fact]
        public void EStockGivesTheUsersData()
        {
            EStockService service = EStockService.Create(RunningContext.Default);
            string error = "";
            // The organization id, name and role come from the user.json written in the static
            // constructor.
            Assert.Equal(Guid.Parse("6f1c6a52-0000-4000-8000-000000000001"), service.GetUserInfo().OrganizationId);
            Assert.Equal("Acme", service.GetOrganization());
            Assert.Equal("Admin", service.GetUserRole(ref error));
        }
    }
}
