// CefSharp stand-in (not the real library): browser, frame and handler interfaces, enums, event arguments,
// script binding and the extension methods the parts call. There is no engine behind them.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using CefSharp.JavascriptBinding;

namespace CefSharp
{
    public enum KeyType { RawKeyDown = 0, KeyDown = 1, KeyUp = 2, Char = 3 }

    [Flags]
    public enum CefEventFlags
    {
        None = 0, CapsLockOn = 1, ShiftDown = 2, ControlDown = 4, AltDown = 8, LeftMouseButton = 16, MiddleMouseButton = 32,
        RightMouseButton = 64, CommandDown = 128, NumLockOn = 256, IsKeyPad = 512, IsLeft = 1024, IsRight = 2048, AltGrDown = 4096
    }

    public enum CefMenuCommand { NotFound = -1, Back = 100, Forward = 101, Reload = 102 }
    public enum CefState { Default = 0, Enabled = 1, Disabled = 2 }
    public enum CefReturnValue { Cancel = 0, Continue = 1, ContinueAsync = 2 }
    public enum CefErrorCode { None = 0, Failed = -2, Aborted = -3 }
    public enum CefTerminationStatus { AbnormalTermination = 0, ProcessWasKilled = 1, ProcessCrashed = 2, OutOfMemory = 3 }
    public enum UrlRequestStatus { Unknown = 0, Success = 1, IoPending = 2, Canceled = 3, Failed = 4 }
    public enum WindowOpenDisposition { Unknown = 0, CurrentTab, SingletonTab, NewForegroundTab, NewBackgroundTab, NewPopup, NewWindow, SaveToDisk, OffTheRecord, IgnoreAction }

    public class KeyEvent
    {
        public int WindowsKeyCode { get; set; }
        public int NativeKeyCode { get; set; }
        public CefEventFlags Modifiers { get; set; }
    }

    public class JavascriptResponse
    {
        public object Result { get; set; }
        public string Message { get; set; }
        public bool Success { get; set; }
    }

    public interface IJavascriptCallback : IDisposable
    {
        long Id { get; }
        bool CanExecute { get; }
        Task<JavascriptResponse> ExecuteAsync(params object[] parms);
        Task<JavascriptResponse> ExecuteWithTimeoutAsync(TimeSpan? timeout, params object[] parms);
    }

    /// <summary>The objects bound to page script by name.</summary>
    public class JavascriptObjectRepository
    {
        public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();
        public Dictionary<string, object> Objects { get; } = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
            // Binding a name that is already registered just replaces the object in this stub, and
            // isAsync and options, with any method interceptor, are ignored; CefSharp's repository
            // throws an ArgumentException for a name already bound.
            Objects[name] = objectToBind;
        }
    }

    public interface IRequestContext
    {
        bool SetPreference(string name, object value, out string error);
    }

    public interface IBrowserHost
    {
        IRequestContext RequestContext { get; }
        double GetZoomLevel();
        void SetZoomLevel(double zoomLevel);
        void Print();
        IntPtr GetWindowHandle();
        void SendKeyEvent(KeyEvent keyEvent);
        void ShowDevTools();
        void Find(string searchText, bool forward, bool matchCase, bool findNext);
        void StopFinding(bool clearSelection);
    }

    public interface IFrame : IDisposable
    {
        string Name { get; }
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
        void LoadUrl(string url);
        void Cut();
        void Copy();
        void Paste();
        void Undo();
    }

    public interface IBrowser : IDisposable
    {
        bool IsDisposed { get; }
        bool IsPopup { get; }
        bool CanGoBack { get; }
        bool CanGoForward { get; }
        IFrame MainFrame { get; }
        IFrame FocusedFrame { get; }
        IBrowserHost GetHost();
        void GoBack();
        void GoForward();
        void Reload(bool ignoreCache = false);
    }

    public interface IWebBrowser : IDisposable
    {
        string Address { get; }
        JavascriptObjectRepository JavascriptObjectRepository { get; }
        IBrowser GetBrowser();
    }

    public interface IRequest { string Url { get; } }
    public interface IResponse { int StatusCode { get; } }
    public interface IResponseFilter { }
    public interface ISslInfo { }
    public interface IPopupFeatures { }
    public interface IBrowserSettings { }
    public interface IContextMenuParams { string UnfilteredLinkUrl { get; } }

    public interface IMenuModel
    {
        int Count { get; }
        CefMenuCommand GetCommandIdAt(int index);
        string GetLabelAt(int index);
        bool Clear();
    }

    public interface IWindowInfo
    {
        int X { get; set; }
        int Y { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        void SetAsWindowless(IntPtr parentHandle);
    }

    public interface ICallback : IDisposable { bool IsDisposed { get; } }
    public interface IRequestCallback : ICallback { void Continue(bool allow); void Cancel(); }
    public interface IAuthCallback : ICallback { void Continue(string username, string password); void Cancel(); }
    public interface ISelectClientCertificateCallback : ICallback { void Select(X509Certificate2 cert); }
    public interface IRunContextMenuCallback : IDisposable { void Cancel(); }
    public interface IBeforeDownloadCallback : ICallback { void Continue(string downloadPath, bool showDialog); }
    public interface IDownloadItemCallback : ICallback { void Cancel(); }

    public class BrowserSettings : IBrowserSettings
    {
        /// <summary>
        /// The autoDispose argument is ignored and the class holds no settings at all. CefSharp's
        /// BrowserSettings wraps native settings, and the flag decides whether they are disposed
        /// once the browser is created.
        /// </summary>
        public BrowserSettings(bool autoDispose = false)
        {
        }
    }

    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }
        public string FullPath { get; set; }
        public bool IsComplete { get; set; }
        public string Url { get; set; }
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture);
        IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);
        bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback);
        bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback);
        void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public interface IResourceRequestHandler : IDisposable
    {
        CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
    }

    public interface IDownloadHandler
    {
        bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod);
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public interface IKeyboardHandler
    {
        bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
        bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);
        void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser);
        bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public CefErrorCode ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public string FailedUrl { get; set; }
    }

    public class FrameLoadStartEventArgs : EventArgs { public IFrame Frame { get; set; } public string Url { get; set; } }
    public class FrameLoadEndEventArgs : EventArgs { public IFrame Frame { get; set; } public string Url { get; set; } }
    public class LoadingStateChangedEventArgs : EventArgs { public bool IsLoading { get; set; } }
    public class ConsoleMessageEventArgs : EventArgs { public string Message { get; set; } }
    public class AddressChangedEventArgs : EventArgs { public string Address { get; set; } }
    public class TitleChangedEventArgs : EventArgs { public string Title { get; set; } }

    public static class WebBrowserExtensions
    {
        /// <summary>Runs "methodName(arg1, ...)" with the arguments written as script literals.</summary>
        public static void ExecuteScriptAsync(this IWebBrowser browser, string methodName, params object[] args)
        {
            browser.ExecuteScriptAsync(methodName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => Newtonsoft.Json.JsonConvert.SerializeObject(a))) + ")");
        }

        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            // When there is no browser or main frame, this stub silently skips the script.
            // CefSharp throws instead when the browser is not initialized or no main frame is
            // available.
            browser.GetBrowser()?.MainFrame?.ExecuteJavaScriptAsync(script);
        }

        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string script, TimeSpan? timeout = null, bool useImmediatelyInvokedFuncExpression = false)
        {
            // No script ever runs: every call completes at once with Success false and this fixed
            // message, unlike CefSharp, which evaluates the script in the main frame.
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "No script engine in the stand-in." });
        }

        public static IFrame GetMainFrame(this IWebBrowser browser)
        {
            return browser.GetBrowser()?.MainFrame;
        }

        public static void LoadHtml(this IFrame frame, string html, bool base64Encode = false)
        {
            // The base64Encode argument is ignored, and the HTML is always loaded as a base64 data
            // URI. CefSharp writes a percent-encoded data URI unless base64Encode is true.
            frame.LoadUrl("data:text/html;base64," + Convert.ToBase64String(global::System.Text.Encoding.UTF8.GetBytes(html)));
        }

        public static void Reload(this IWebBrowser browser)
        {
            browser.GetBrowser()?.Reload();
        }

        public static void Undo(this IWebBrowser browser)
        {
            browser.GetBrowser()?.FocusedFrame?.Undo();
        }

        public static void SetZoomLevel(this IBrowser browser, double zoomLevel)
        {
            browser.GetHost().SetZoomLevel(zoomLevel);
        }

        public static void ShowDevTools(this IBrowser browser)
        {
            browser.GetHost().ShowDevTools();
        }
    }
}

namespace CefSharp.Handler
{
    public class ResourceRequestHandler : IResourceRequestHandler
    {
        CefReturnValue IResourceRequestHandler.OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return OnBeforeResourceLoad(chromiumWebBrowser, browser, frame, request, callback);
        }

        protected virtual CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return CefReturnValue.Continue;
        }

        public void Dispose()
        {
        }
    }
}

namespace CefSharp.JavascriptBinding
{
    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }
    }
}
