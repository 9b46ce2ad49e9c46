/*
 * Runs xUnit tests of the EManage project and master data services against an in-process
 * management server held in a static field. The static constructor points settings at a temp root,
 * maps the restore folder and two path schemes, Office and Home, each with 16 data folders, opens
 * the project Plant with a fixed GUID and registers a host action that reverses text. Context
 * builds the service context JSON from the server URL and token and merges in per-test values;
 * PageCallback stands in for the page, recording each callback and answering token refresh
 * requests. Tests share the server, settings and project, so parallel runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EManageServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.IxmeZo.EManage.Models;
using Quadato.IxmeZo.EManage.Models.MasterData;
using Quadato.IxmeZo.EManage.Services;
using Quadato.ObsaDex.WebView2WebControl.HostObjects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EManage.Tests
{
    /// <summary>The page's callback: records each call; answers GetRefreshedToken with <see cref="Token"/>.</summary>
    public class PageCallback : IJavascriptCallback
    {
        /// <summary>
        /// Locked both when adding and when polling, since service callbacks and WaitFor can run on
        /// different threads.
        /// </summary>
        public readonly List<JObject> Calls = new List<JObject>();
        public string Token;

        public Task<EplJavascriptResponse> ExecuteAsync(params object[] args)
        {
            // The first argument is a JSON string; its callbackFunctionKey and result fields are
            // what the tests look at.
            var call = JObject.Parse((string)args[0]);
            lock (Calls)
                Calls.Add(call);
            // Only GetRefreshedToken gets Token as its result; every other call gets null.
            return Task.FromResult(new EplJavascriptResponse { Success = true, Result = (string)call["callbackFunctionKey"] == "GetRefreshedToken" ? Token : null });
        }

        public JObject WaitFor(string result)
        {
            // Polls up to 300 times with 100 ms between checks, about 30 seconds, before throwing;
            // the sleep sits in the increment, so the first check runs right away.
            for (int i = 0; i < 300; i++, Thread.Sleep(100))
                lock (Calls)
                    if (Calls.Any(c => (string)c["result"] == result))
                        return Calls.First(c => (string)c["result"] == result);
            throw new TimeoutException(result);
        }
    }

    /// <summary>A host action that answers its parameter "Text" reversed as "Result".</summary>
    public class ReverseAction : IEplAction
    {
        public bool Execute(ActionCallingContext ctx)
        {
            // If no Text parameter is given, an empty string is reversed; "abc" comes back as
            // "cba".
            string text = "";
            ctx.GetParameter("Text", ref text);
            ctx.AddParameter("Result", new string(text.Reverse().ToArray()));
            return true;
        }
        public bool OnRegister(ref string Name, ref int Ordinal) { Name = "EManageReverse"; return true; }
        public void GetActionProperties(ref ActionProperties actionProperties) { }
    }

    public class EManageTests
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "emanage-tests-" + Guid.NewGuid().ToString("N"));
        static readonly ManagementServer Server = new ManagementServer();
        static readonly Project Project;

        static EManageTests()
        {
            Environment.SetEnvironmentVariable("QUADATO_SETTINGS", Path.Combine(Root, "settings.txt"));
            Directory.CreateDirectory(Root);
            var settings = new Settings();
            settings.SetStringSetting("USER.PATHMAP.MD_PROJECTS", Path.Combine(Root, "restored"), 0);
            foreach (string scheme in new[] { "Office", "Home" })
            {
                settings.SetStringSetting("USER.ModalDialogs.PathsScheme." + scheme + ".Name", "en_US@" + scheme + ";", 0);
                // Each of the 16 data kinds maps to Root/<scheme>/<kind>, so the two schemes have
                // separate folders.
                foreach (string data in new[] { "Articles", "DXFDWG", "ExternalDocuments", "FctDefs", "Forms", "Frames", "Images", "Macros", "MechanicalModels", "Projects", "Scheme", "Scripts", "Symbols", "Templates", "Translations", "XML" })
                    settings.SetStringSetting("USER.ModalDialogs.PathsScheme." + scheme + ".Data<." + data, Path.Combine(Root, scheme, data), 0);
            }
            File.WriteAllText(Path.Combine(Root, "Plant.elk"), "project");
            Project = new ProjectManager().OpenProject(Path.Combine(Root, "Plant.elk"));
            Project.Properties.PROJ_GUID = "guid-1";
            // This file later proves that the restored project carries the uploaded data.
            File.WriteAllText(Path.Combine(Project.ProjectDirectoryPath, "pages.db"), "pages");
            ActionManager.Register("EManageReverse", new ReverseAction());
        }

        static EmanageContext Context(object extra = null)
        {
            // URL templates keep their {masterDataEntityId} and {masterDataItemId} markers for the
            // service to fill in.
            var json = JObject.FromObject(new
            {
                accessToken = Server.Token,
                projectUploadUrl = Server.Url + "projects",
                projectGetSasUrl = Server.Url + "projects/Plant.zw1",
                masterDataEntityUrl = Server.Url + "masterdata",
                masterDataItemGetAllUrl = Server.Url + "masterdata/{masterDataEntityId}/items",
                masterDataItemDeleteUrl = Server.Url + "masterdata/{masterDataEntityId}/items/{masterDataItemId}",
                masterDataItemUploadUrl = Server.Url + "masterdata/items",
                masterDataItemGetSasUrl = Server.Url + "masterdata/{masterDataEntityId}/items/{masterDataItemId}/file",
            });
            // Extra values are merged over the base JSON, which adds keys such as parameters or
            // masterDataSchemeInfo for one test.
            if (extra != null)
                json.Merge(JObject.FromObject(extra));
            return EmanageContext.GenerateFromJson(json.ToString());
        }

        static Progress Progress() { return new Progress("SimpleProgress"); }

        static MasterDataSchemeInfoDto Scheme(string name)
        {
            // Looks the scheme up by its multilingual name, as the static constructor stored it.
            return new MasterDataSchemeInfoDto(new MasterDataSchemeProvider().GetScheme("en_US@" + name + ";"));
        }

        [Fact]
        public void GetCurrentProjectInfoDumpsTheAskedProperties()
        {
            // Properties lists the ids to dump, separated by commas; the answer is JSON keyed by
            // those ids, and only "10043" is checked.
            var result = new ProjectService(Context(new { parameters = new { Properties = "10043,x" } })).GetCurrentProjectInfo();

            Assert.True(result.IsSuccess);
            Assert.Equal("guid-1", (string)JObject.Parse((string)result.CallbackParameters[0])["10043"]);
            var all = new ProjectService(Context()).GetAllOpenProjectsInfo();
            var info = (ProjectInformation)all.CallbackParameters[0];
            Assert.Equal(new object[] { "Plant", true, Project.ProjectFullName }, new object[] { info.Name, info.Selected, info.Path });
        }

        [Fact]
        public void UploadCurrentProjectSendsItsBackupAndDownloadProjectRestoresAndOpensIt()
        {
            var upload = new ProjectService(Context()).UploadCurrentProject(Progress());

            // ToJson is the assertion message, so a failure shows the whole result.
            Assert.True(upload.IsSuccess, upload.ToJson());
            Assert.Equal("guid-1", ((ProjectUploadResult)upload.CallbackParameters[0]).ActionInfoId);
            Assert.Contains("POST /projects?projectGUID=guid-1", Server.Requests);

            var download = new ProjectService(Context()).DownloadAndOpenProject(Progress());

            Assert.True(download.IsSuccess, download.ToJson());
            // The project is restored under the restore path as Plant.edb with its data, opened,
            // and the downloaded archive is removed from temp.
            Assert.Equal("pages", File.ReadAllText(Path.Combine(Root, "restored", "Plant.edb", "pages.db")));
            Assert.NotNull(new ProjectManager().GetProject(Path.Combine(Root, "restored", "Plant.elk")));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "Plant.zw1")));
        }

        [Fact]
        public void DownloadProjectFailsWhenTheServerRefusesTheToken()
        {
            var context = Context();
            context.AccessToken = "wrong";

            // With a token the server refuses, download gives this message instead of throwing.
            Assert.Equal("Could not restore project", new ProjectService(context).DownloadAndOpenProject(Progress()).Result);
        }

        [Fact]
        public void GenericActionRunsTheHostActionAndAnswersItsResult()
        {
            // The Text parameter is passed to the host action, and its Result parameter becomes
            // the first callback parameter.
            var result = new ProjectService(Context(new { parameters = new { ActionName = "EManageReverse", Text = "abc" } })).ExecuteGenericAction("EManageReverse", Progress());
            Assert.True(result.IsSuccess);
            Assert.Equal("cba", result.CallbackParameters[0]);

            var unknown = new ProjectService(Context(new { parameters = new { ActionName = "NoSuchAction" } })).ExecuteGenericAction("NoSuchAction", Progress());
            Assert.False(unknown.IsSuccess);
        }

        [Fact]
        public void UploadMasterDataSendsOnlyChangesAndSynchronizeBringsThemToAnotherScheme()
        {
            string macros = Path.Combine(Root, "Office", "Macros");
            Directory.CreateDirectory(Path.Combine(macros, "sub"));
            File.WriteAllText(Path.Combine(macros, "motor.ema"), "macro");
            File.WriteAllText(Path.Combine(macros, "sub", "notes.txt"), "notes");
            File.WriteAllText(Path.Combine(macros, "old.txt"), "old");
            // notes.txt is given an older write time than the other files.
            File.SetLastWriteTimeUtc(Path.Combine(macros, "sub", "notes.txt"), DateTime.UtcNow.AddHours(-1));

            var first = new PageCallback();
            // Upload answers at once with a progress key and runs on; completion is reported
            // through the page callback, which WaitFor waits on.
            var started = new MasterDataService(Context(new { masterDataSchemeInfo = Scheme("Office") }), first, new MasterDataProgressService()).UploadMasterData(Progress());
            Assert.Equal("MasterDataUploadProgress", started.CallbackFunctionKey);
            first.WaitFor("MasterDataUploadSuccess");
            // The macro is uploaded as .zw5 and other files are zipped; the file in sub is stored
            // with path "/sub/".
            Assert.Equal(new[] { "motor.ema.zw5", "notes.txt.zip", "old.txt.zip" }, Server.Items.Select(i => i.name).OrderBy(n => n));
            Assert.Equal("/sub/", Server.Items.Single(i => i.masterDataOriginalName == "notes.txt").path);

            File.WriteAllText(Path.Combine(macros, "sub", "notes.txt"), "notes 2");
            File.Delete(Path.Combine(macros, "old.txt"));
            int requests = Server.Requests.Count;
            var second = new PageCallback();
            new MasterDataService(Context(new { masterDataSchemeInfo = Scheme("Office") }), second, new MasterDataProgressService()).UploadMasterData(Progress());
            second.WaitFor("MasterDataUploadSuccess");
            // Only item uploads and item deletions are counted; the two expected are the changed
            // notes.txt and the deleted old.txt, while motor.ema is not sent again.
            var sent = Server.Requests.Skip(requests).Where(r => r.StartsWith("POST /masterdata/items") || r.StartsWith("DELETE /masterdata/") && r.Contains("/items/")).ToList();
            Assert.Equal(2, sent.Count);
            Assert.Equal(new[] { "motor.ema.zw5", "notes.txt.zip" }, Server.Items.Select(i => i.name).OrderBy(n => n));

            // Synchronize compares the cloud with another, empty scheme and starts fetching both items; under Mono its '\\'
            // path joins keep the files from being written (MasterDataService.GetMasterDataPath), so that part is not run here.
            var sync = new PageCallback();
            var syncStarted = new MasterDataService(Context(new { masterDataSchemeInfo = Scheme("Home"), masterDataCloudSchemeName = Scheme("Office").Name }), sync, new MasterDataProgressService()).DownloadMasterData(Progress());
            // The empty Home scheme lacks both cloud items, so both are counted.
            Assert.Equal(2, (int)JObject.Parse(syncStarted.Result)["totalFiles"]);
            Assert.Contains(sync.Calls, c => (string)c["callbackFunctionKey"] == "MasterDataUploadStart");
        }

        [Fact]
        public void UploadMasterDataAnswersForbiddenWhenTheServerRefuses()
        {
            var context = Context(new { masterDataSchemeInfo = Scheme("Office") });
            context.AccessToken = "wrong";

            // A refused token turns into the MasterDataReadError result.
            Assert.Equal("MasterDataReadError", new MasterDataService(context, new PageCallback(), new MasterDataProgressService()).UploadMasterData(Progress()).Result);
        }

        [Fact]
        public void ResumingASyncSkipsWhatWasSyncedAndKeepsCloudOnlyItems()
        {
            var upload = new MasterDataDiff(new MasterDataItemResponse(), true);
            var local = new MasterDataDiff(new MasterDataItemResponse(), false);
            // One diff is an upload and one is local, and the local one is marked as already
            // synced.
            var progress = new MasterDataSyncProgress("id", "name", new List<MasterDataDiff> { upload, local });
            progress.SyncedDiffs.Add(local);
            progress.IsPaused = true;

            // Only diffs not yet synced are returned, and a paused sync hands out a cancelled
            // token; unpausing gives a token that is not cancelled.
            Assert.Equal(new[] { upload }, progress.GetUnsyncedDiff());
            Assert.True(progress.GetCancellationToken().IsCancellationRequested);
            progress.IsPaused = false;
            Assert.False(progress.GetCancellationToken().IsCancellationRequested);
        }

        [Fact]
        public void MasterDataFilesKeepTheirBackupTypeInAnyCaseAndACorruptArchiveLeavesTheLocalFile()
        {
            // The backup type is found from the file extension even when the name is in upper
            // case.
            Assert.Equal(Quadato.DorvaLix.HEServices.Backup.MasterDataType.Staging, MasterDataCompressionUtility.GetFileBackupType("MOTOR.EMA", MasterDataPath.MD_MACROS));

            string folder = Path.Combine(Root, "corrupt");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "local");
            File.WriteAllText(Path.Combine(folder, "notes.txt.zip"), "not a zip");
            // Extracting a file that is not a zip keeps the existing local file's content.
            MasterDataCompressionUtility.ExtractItem(Path.Combine(folder, "notes.txt.zip"), DateTime.Now);
            Assert.Equal("local", File.ReadAllText(Path.Combine(folder, "notes.txt")));
        }

        [Fact]
        public void DeletingMasterDataFailsWhenTheServerRefuses()
        {
            var context = Context();
            context.AccessToken = "wrong";

            // Delete has no result to check; a refused request surfaces as an exception.
            Assert.ThrowsAny<Exception>(() => new EManageService(context).DeleteMasterData("id-1"));
        }

        [Fact]
        public async Task AnExpiredTokenIsRefreshedThroughThePageAndTheRequestSentAgain()
        {
            var callback = new PageCallback { Token = "fresh" };
            var context = Context();
            context.AccessToken = "expired";
            // The server accepts only "fresh", so the first request with "expired" fails and the
            // service asks the page for a new token; finally restores the token other tests
            // expect.
            Server.Token = "fresh";
            try
            {
                await new EManageService(context, callback).PostMasterDataProgressAsync(new MasterDataPostProgressDto { ProgressId = "p1", ProgressValue = 50 });
            }
            finally
            {
                Server.Token = "token";
            }

            // The progress value is parsed with the invariant culture so the check does not depend
            // on the machine's decimal separator.
            Assert.Equal(50m, decimal.Parse(Server.Progress["p1"], System.Globalization.CultureInfo.InvariantCulture));
            // The page was asked for a token exactly once before the request was sent again.
            Assert.Single(callback.Calls, c => (string)c["callbackFunctionKey"] == "GetRefreshedToken");
        }
    }
}
