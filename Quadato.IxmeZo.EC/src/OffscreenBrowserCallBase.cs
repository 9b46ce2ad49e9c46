/*
 * Runs a named JavaScript function in a hidden WebView2 for batch generation and turns the outcome
 * into application error messages. RunOffscreenJs calls RunOffscreenJsInternal, which builds the
 * browser environment, starts navigation and then polls from a pool task, while nested dispatcher
 * frames keep the calling thread's messages flowing. OnNavigationCompleted runs the script once
 * and stores its outcome in _jsResult, which the polling reads. After a successful script, the
 * silent-mode host object carries the final message, which GetSilentModeMessage polls. Subclasses
 * supply the message prefix, the import-running check, extra browser arguments and any setup that
 * needs the created CoreWebView2.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Quadato.ECBridge;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WebView2WebControl.Helper;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using CoreWebView2EnvironmentOptions = Microsoft.Web.WebView2.Core.CoreWebView2EnvironmentOptions;
using Quadato.IxmeZo.EC.Generator;
using Quadato.IxmeZo.EC.SilentMode;
using Quadato.IxmeZo.EC.UI;

namespace Quadato.IxmeZo.EC
{
    public abstract class OffscreenBrowserCallBase : IDisposable
    {
        #region Fields

        /// <summary>
        /// Null until the script finishes; an empty string means the call succeeded, and any other
        /// text is the failure stack. It is volatile because the navigation handler writes it while
        /// the pool task polls it.
        /// </summary>
        private volatile object _jsResult;

        protected WebView2 _webView2;

        /// <summary>
        /// Exposed to page script as a host object; its result is polled and then cleared after
        /// each run.
        /// </summary>
        private readonly SilentModeHandler _silentModeHandler = new SilentModeHandler();

        private readonly JavascriptCompletionHandler _javascriptCompletionHandler = new JavascriptCompletionHandler();

        private BatchParameterDictionary _dictParams;

        private string _jsmethode;

        private string _webUrl;

        /// <summary>
        /// Set once the script has started, so later navigations, such as reloads, never run it
        /// again.
        /// </summary>
        private bool _taskStarted;

        private bool _disposed;

        /// <summary>
        /// Set by a failed navigation; while it is set, WaitForJsResult reloads the page.
        /// </summary>
        private bool _navigationFailed;

        #endregion

        #region Protected methods

        protected abstract string GetMessagePrefix();

        protected abstract bool IsImportRunning();

        protected abstract void InitBrowser();

        protected abstract string GetAdditionalBrowserArguments();

        #endregion

        #region IDisposable Members

        ~OffscreenBrowserCallBase()
        { 
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The WebView2 is disposed only on the explicit Dispose path; a finalizer call just marks
        /// the object as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_webView2 != null)
                    {
                        _webView2.Dispose();
                        _webView2 = null;
                    }
                }
                _disposed = true;
            }
        }

        #endregion

        #region Public methods
        public void RunOffscreenJs(string webUrl, string jsmethode, BatchParameterDictionary dictParams)
        {
            string error;
            // Any exception from setup or waiting becomes the error text instead of escaping.
            try { error = RunOffscreenJsInternal(webUrl, jsmethode, dictParams); }
            catch (Exception e) { error = e.Message; }
            if (string.IsNullOrEmpty(error)  == false)
            {
                // Each non-empty line of the returned text is reported as its own error message
                // with the GetMessagePrefix prefix, so "a\n\nb" gives two messages.
                foreach (string sError in error.Split(new char[] { '\n' }))
                {
                    if (string.IsNullOrEmpty(sError)) continue;
                    new BaseException(GetMessagePrefix() + ": " + sError, MessageLevel.Error).FixMessage();
                }
            }
        }

        #endregion

        #region Private methods

        private string RunOffscreenJsInternal(string webUrl, string jsmethode, BatchParameterDictionary dictParams) 
        {
            _webUrl = webUrl;
            _jsmethode = jsmethode;
            _dictParams = dictParams;

            _webView2 = new WebView2();

            // First start the web environment creation (creates subprocesses for the browser)
            // while running a dispatcher frame to allow it to continue in the background.
            // Then wait for the environment to be created while running another dispatcher frame,
            // so the awaited function doesn't block this thread.
            var dispatcherFrame = new DispatcherFrame();

            // Access from file pages to other files is always allowed; subclass arguments are
            // appended after a space.
            var env = new CoreWebView2EnvironmentOptions("--allow-file-access-from-files");
            if (GetAdditionalBrowserArguments() != null)
            {
                env.AdditionalBrowserArguments += " " + GetAdditionalBrowserArguments();
            }
            var offscreenBrowserStorage = Path.Combine(WebView2UserDataHelper.GetCacheStorage(), "CogineerSilentMode");

            dispatcherFrame.Continue = true;

            var environment2 = CoreWebView2Environment.CreateAsync(
                userDataFolder: offscreenBrowserStorage, 
                options: env);

            environment2.ContinueWith(p => dispatcherFrame.Continue = false);
            // PushFrame runs a nested message loop until the continuation clears Continue, so work
            // that needs this thread's messages can finish. Result is read only after the frame
            // ends, when the task has completed.
            Dispatcher.PushFrame(dispatcherFrame);
  
            dispatcherFrame.Continue = true;
            _webView2.EnsureCoreWebView2Async(environment2.Result).ContinueWith(p => dispatcherFrame.Continue = false);
            Dispatcher.PushFrame(dispatcherFrame);

            // Must run after the wait above, because subclasses use _webView2.CoreWebView2, which
            // exists only once EnsureCoreWebView2Async has finished.
            InitBrowser();

            _webView2.NavigationCompleted += OnNavigationCompleted;

            // Setting Source starts navigation. The host objects are added right after, before
            // control returns to the message loop that delivers NavigationCompleted.
            _webView2.Source = new Uri(_webUrl);
            
            _webView2.CoreWebView2.AddHostObjectToScript("cogineerSilentMode", _silentModeHandler);
            _webView2.CoreWebView2.AddHostObjectToScript("javascriptCompletionHandler", _javascriptCompletionHandler);

            // wait for result in a seperate thread to allow the dispatcher to run.
            var thread = Task.Run(() =>
            {
                WaitForJsResult();
                if (_jsResult == null)
                {
                    if (!IsImportRunning()) 
                        return GetTimeoutError();
                }
                else
                {
                    var strresult = _jsResult.ToString();
                    if (!string.IsNullOrEmpty(strresult)) return strresult;
                }
                return GetSilentModeMessage();
            });

            // The caller's thread keeps pumping messages in a nested frame until the task
            // finishes, so navigation and script callbacks still run.
            dispatcherFrame.Continue = true;
            thread.ContinueWith(p => dispatcherFrame.Continue = false);
            Dispatcher.PushFrame(dispatcherFrame);

            return thread.Result;
        }

        private static string GetTimeoutError()
        {
            return XEcResstringProvider.GetTimeoutMessage();
        }

        private string GetSilentModeMessage()
        {
            // Polls once a second for a message set by the page. While an import runs, the count
            // restarts, so only idle seconds count: with TimeoutIterationCount 60, the loop gives
            // up after 61 empty polls following the last import.
            int count = 0;
            string sMessage;
            do
            {
                if (IsImportRunning())
                {
                    WaitForEdz();
                    count = 0;
                }
                sMessage = _silentModeHandler.GetResult();
                if (sMessage == null)
                {
                    HandleDispatcherCalls();
                    Thread.Sleep(1000);
                    count++;
                }
            } while (IsImportRunning() || sMessage == null && count <= _dictParams.TimeoutIterationCount);
            // Clears the handler so a stale message never answers the next run.
            _silentModeHandler.SetResult(null);
            return sMessage != null ? sMessage : GetTimeoutError();
        }

        private void WaitForJsResult()
        {
            // Each check waits 500 ms, with at least 40 checks. TimeoutIterationCount 10000 gives
            // 100 checks, about 50 s, and 1000 falls to the floor of 40, about 20 s. The wait also
            // ends as soon as an import is running.
            var checkCount = Math.Max(_dictParams.TimeoutIterationCount / 100, 40);
            int count = 0;
            int reloads = 0;
            while (_jsResult == null && count < checkCount && !IsImportRunning())
            {
                HandleDispatcherCalls();
                Thread.Sleep(500);
                count++;
                // After a failed navigation, the page is reloaded on each check, at most 10 times,
                // and each reload restarts the check count.
                if (!_navigationFailed || reloads >= 10) continue;
                // WebView2 may only be used on its UI thread, so the reload is run there.
                _webView2.Invoke((Action)(() =>
                {
                    _webView2.Source = new Uri(_webUrl);
                    _webView2.Reload();
                }));
                reloads++;
                count = 0;
            }
        }

        private void WaitForEdz()
        {
            while (IsImportRunning())
            {
                HandleDispatcherCalls();
            }
        }

        private static void HandleDispatcherCalls()
        {
            var exitFrame = new DispatcherFrame();
            // The callback that ends the frame is queued at Background priority, so all pending
            // higher-priority work on this thread's dispatcher runs first.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), exitFrame);
            Dispatcher.PushFrame(exitFrame);
        }

        private static object ExitFrame(object f)
        {
            var frame = f as DispatcherFrame;

            if (frame != null) frame.Continue = false;

            return null;
        }

        private async void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (_taskStarted) return;
            // A failed navigation only flags a reload; _taskStarted stays false, so the next
            // successful load runs the script.
            if (!e.IsSuccess)
            {
                _navigationFailed = true;
                return;
            }
            _taskStarted = true;
            // For example, method "generate" with parameters {"a":1} yields generate({"a":1}); the
            // script reports success, or the error stack, through the synchronous host-object
            // proxy.
            var jsCallWithParameters = _jsmethode + "(" + JsonConvert.SerializeObject(_dictParams.Parameters) + $");";
            var script = "const callback = window.chrome.webview.hostObjects.sync[\"javascriptCompletionHandler\"]; " +
                         "try { " + jsCallWithParameters + "; callback.SetSuccess(); } catch(ex) { callback.SetFailure(ex.stack.toString()); }";
            await _webView2.ExecuteScriptAsync(script);
            // A failure stores the stack text as the error. A success stores an empty string,
            // which makes the wait fall through to the silent-mode message.
            if (!_javascriptCompletionHandler.Success)
            {
                _jsResult = _javascriptCompletionHandler.message;
            }
            else
            {
                _jsResult = "";
            }
            // Resets the handler so its state doesn't carry into another run.
            _javascriptCompletionHandler.Success = false;
            _javascriptCompletionHandler.message = null;
        }

        #endregion

    }
}
