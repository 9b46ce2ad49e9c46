/*
 * Tests for the browser controls' host integration. They cover running an add-in action from a
 * command line through both action executors, copying identity cookies into the browser when it
 * starts and removing them on shutdown after sign-out, and passing a failing page callback's error
 * on to the caller. They also cover answering a proxy login from stored settings and clearing the
 * WebView2 user data folder on request. Every test shares one temporary Root folder, which the
 * static constructor sets up before the first test. Parallel runs are disabled because the tests
 * change process-wide environment variables, settings and browser state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using CefSharp;
using IdentityServices;
using Newtonsoft.Json;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.HostRunner;
using Quadato.IdentityClient;
using TestSupport;
using Quadato.IdentityClient.Common;
using Quadato.ObsaDex.WebControl;
using Quadato.ObsaDex.WebView2WebControl.Helper;
using Quadato.QuariLio.EData;
using Xunit;
using Cookie = System.Net.Cookie;
using WV2ActionExecutor = Quadato.ObsaDex.WebView2WebControl.HostObjects.ActionExecutor;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebControls.Tests
{
    /// <summary>An add-in action: succeeds when /Part is given, keeps the parameters it saw.</summary>
    public class PlaceAction : IEplAction
    {
        /// <summary>
        /// Static, so it builds up across calls and tests; the executor test clears it before use.
        /// </summary>
        public static readonly List<string> Seen = new List<string>();
        public bool Execute(ActionCallingContext ctx)
        {
            string part = "", text = "";
            ctx.GetParameter("Text", ref text);
            Seen.Add(text);
            // The Text parameter is recorded even when the call fails. The result depends only on
            // whether Part was given.
            return ctx.GetParameter("Part", ref part);
        }
        /// <summary>
        /// The command lines in the tests start with this registered name.
        /// </summary>
        public bool OnRegister(ref string Name, ref int Ordinal) { Name = "WebPlacePart"; return true; }
        public void GetActionProperties(ref ActionProperties actionProperties) { }
    }

    /// <summary>The browser's side of a login: keeps the credentials it is given.</summary>
    class AuthAnswer : IAuthCallback
    {
        public string Answer;
        public bool IsDisposed { get; private set; }
        public void Continue(string username, string password) { Answer = username + " " + password; }
        public void Cancel() { }
        public void Dispose() { IsDisposed = true; }
    }

    /// <summary>A page callback whose script fails.</summary>
    class FailingCallback : IJavascriptCallback
    {
        /// <summary>
        /// Both execute methods return a task that has already faulted with the same error.
        /// </summary>
        public long Id => 1;
        public bool CanExecute => true;
        public System.Threading.Tasks.Task<JavascriptResponse> ExecuteAsync(params object[] parms) { return Fail(); }
        public System.Threading.Tasks.Task<JavascriptResponse> ExecuteWithTimeoutAsync(TimeSpan? timeout, params object[] parms) { return Fail(); }
        public void Dispose() { }

        static System.Threading.Tasks.Task<JavascriptResponse> Fail()
        {
            var failed = new System.Threading.Tasks.TaskCompletionSource<JavascriptResponse>();
            failed.SetException(new InvalidOperationException("page gone"));
            return failed.Task;
        }
    }

    public class WebControlsTests
    {
        /// <summary>
        /// A new GUID for each run keeps settings and folders apart from earlier runs.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "webcontrols-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs once, before any test in the class uses Root or reads settings.
        /// </summary>
        static WebControlsTests()
        {
            // settings file, APPDATA and registry of the process; the identity client's folder (034 and the helper stand-in)
            Environment.SetEnvironmentVariable("QUADATO_SETTINGS", Path.Combine(Root, "settings.txt"));
            IdentityClientFolder.Prepare(Root);
        }

        [Fact]
        public void ActionExecutorsRunAnAddInActionGivenAsCommandLine()
        {
            // Loading this test assembly registers PlaceAction. The StringWriter collects the
            // runner's output.
            new Runner(new StringWriter()).Load(typeof(PlaceAction).Assembly.Location);
            PlaceAction.Seen.Clear();

            // Quoted values arrive without their quotes, with spaces and the colon kept.
            Assert.True(new ActionExecutor().callActionSync("WebPlacePart /Part:\"ABB 1\" /Text:\"a b:c\""));
            Assert.True(new WV2ActionExecutor().callActionSync("WebPlacePart /Part:X /Text:d"));
            // Without /Part the action returns false, but "e" is still recorded.
            Assert.False(new WV2ActionExecutor().callActionSync("WebPlacePart /Text:e"));
            // The next assertion expects "f" to be recorded by then, so the asynchronous call must
            // already have run.
            new ActionExecutor().callActionAsync("WebPlacePart /Text:f");
            Assert.Equal(new[] { "a b:c", "d", "e", "f" }, PlaceAction.Seen);
        }

        [Fact]
        public async System.Threading.Tasks.Task CefInitializerCopiesIdentityCookiesAndShutdownDeletesThemAfterSignout()
        {
            var server = new IdentityServicesServer();
            var user = new IdentityServicesServer.User { Sub = "s1", OrganizationId = "o1", RefreshToken = "r1", DisplayName = "A", Email = "a@example.org", CompanyName = "C" };
            server.Users.Add(user);
            var service = EIdentityClientService.Instance.Value;
            Assert.True(service.InitIdentityClient(ClientIds.DesktopPlatform, ApplicationMode.Interactive, "en-US").IsSuccess);
            var record = new AuthenticationData
            {
                StatusCode = IdentityStatusCode.Success, AccessToken = "t1", RefreshToken = "r1", IdentityToken = "i1", Sub = "s1", OrganizationId = "o1",
                IdentityServiceUrl = server.IdentityServiceUrl, ConfigurationServiceUrl = server.ConfigurationServiceUrl, ConfigurationServiceApiVersion = server.ApiVersion,
                Cookies = JsonConvert.SerializeObject(new List<Cookie> { new Cookie("idsrv", "x", "/", "127.0.0.1") }),
            };
            // The sign-in data is passed in through this variable. It is cleared in finally so
            // later sign-ins don't reuse it.
            Environment.SetEnvironmentVariable("EIC_SIGNIN_DATA", JsonConvert.SerializeObject(record));
            try { Assert.True(service.Signin().IsSuccess); }
            finally { Environment.SetEnvironmentVariable("EIC_SIGNIN_DATA", null); }

            var cookies = Cef.GetGlobalCookieManager();
            // A cookie set directly for the identity host, which Initialize is expected to remove.
            cookies.SetCookie(server.IdentityServiceUrl, new CefSharp.Cookie { Name = "stale", Value = "1", Domain = ".127.0.0.1" });
            cookies.SetCookie("http://other.example/", new CefSharp.Cookie { Name = "other", Value = "2" });

            EplWebControlInitializer.Initialize();
            Assert.True(Cef.IsInitialized);
            var afterStart = await cookies.VisitAllCookiesAsync();
            // After start-up the stale cookie is gone and idsrv comes from the sign-in record,
            // while the other host's cookie is kept.
            Assert.Equal(new[] { "other", "idsrv" }, afterStart.Select(c => c.Name));
            Assert.Equal("127.0.0.1", afterStart[1].Domain);

            // Sign-out happens before Shutdown, and the identity cookie is expected to be gone
            // afterwards.
            Assert.True(service.Signout().IsSuccess);
            EplWebControlInitializer.Shutdown();
            Assert.False(Cef.IsInitialized);
            Assert.Equal(new[] { "other" }, (await cookies.VisitAllCookiesAsync()).Select(c => c.Name));
        }

        [Fact]
        public async System.Threading.Tasks.Task FailingScriptCallbackGivesAFaultedTaskWithItsError()
        {
            Assert.True(WebControlScriptManager.TryGetCallbackFromObject(new FailingCallback(), out EplJavascriptCallback callback));
            // Both calls start before either is awaited. Each must still fault, not hang.
            var call = callback.ExecuteAsync(1);
            var timed = callback.ExecuteWithTimeoutAsync(TimeSpan.FromSeconds(1), 1);
            // The wrapper passes on the callback's own exception type and message.
            Assert.Equal("page gone", (await Assert.ThrowsAsync<InvalidOperationException>(() => call)).Message);
            await Assert.ThrowsAsync<InvalidOperationException>(() => timed);
        }

        [Fact]
        public void ProxyLoginAnswersWithTheProxySetInTheDataPortalsDialog()
        {
            var settings = new Settings();
            settings.SetStringSetting(SettingsPaths.SETTING_PROXYOPTION, "1", 0);     // 019's dialog: "Use proxy"
            settings.SetStringSetting(SettingsPaths.SETTING_PROXYDOMAIN, "corp", 0);
            settings.SetStringSetting(SettingsPaths.SETTING_PROXYUSER, "anna", 0);
            SettingsPaths.ProxyPassword = "s3cret";
            var answer = new AuthAnswer();

            // The proxy flag is true here. The call returns true and answers with the domain and
            // user joined by a backslash, followed by the password.
            Assert.True(new WebControlRequestHandler().GetAuthCredentials(null, null, "http://example.org/", true, "proxy", 3128, "", "basic", answer));
            Assert.Equal("corp\\anna s3cret", answer.Answer);
        }

        [Fact]
        public void UserDataFolderIsClearedOnlyWhenRequestedAndTheRequestIsReset()
        {
            var settings = new Settings();
            // The version setting becomes the last segment of the cache folder path.
            settings.SetStringSetting("USER.PATHMAP.QUADATO_VERSION", "2026");
            string folder = WebView2UserDataHelper.GetCacheStorage();
            // The folder lies under Root, set up by the static constructor.
            Assert.Equal(Path.Combine(Root, "config", "QUADATO", "wv2loc_storage", "2026"), folder);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Cookies"), "x");

            // With the flag false, the Cookies file must survive the call.
            settings.SetBoolSetting(WebView2UserDataHelper.ClearBrowserCacheSettingsPath, false, 0);
            WebView2UserDataHelper.ClearBrowserCacheIfRequested();
            Assert.True(File.Exists(Path.Combine(folder, "Cookies")));

            settings.SetBoolSetting(WebView2UserDataHelper.ClearBrowserCacheSettingsPath, true, 0);
            WebView2UserDataHelper.ClearBrowserCacheIfRequested();
            // The whole storage folder is emptied, including every version's subfolder.
            Assert.Empty(Directory.GetFileSystemEntries(Path.GetDirectoryName(folder)));
            // The request is reset after clearing, so it does not run again at the next start.
            Assert.False(settings.GetBoolSetting(WebView2UserDataHelper.ClearBrowserCacheSettingsPath, 0));
        }
    }
}
