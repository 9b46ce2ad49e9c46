/*
 * Exposes browsing and script execution to application code without direct CefSharp calls.
 * WebControlRequestManager extends the request handler by capturing each OnBeforeBrowse argument
 * into properties and asking the overridable BeforeBrowse hook whether to cancel; its script
 * helpers then run against the browser captured that way. WebControlScriptManager holds static
 * wrappers over CefSharp script execution, evaluation and callback detection, and WebControlState
 * re-exposes CefState values.
 */
using CefSharp;
using CefSharp.JavascriptBinding;
using Quadato.ObsaDex;
using System.Threading.Tasks;
using System;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF.Interfaces;
using Quadato.ObsaDex.Common;

namespace Quadato.ObsaDex.WebControl
{
    public abstract class WebControlRequestManager : WebControlRequestHandler
    {
        public CefSharp.IRequest EplWebControlWebRequest { get; set; }
        public CefSharp.IWebBrowser EplWebControlWebbrowser { get; set; }
        public CefSharp.IBrowser EplWebControlBrowser { get; set; }
        public CefSharp.IFrame EplWebControlFrame { get; set; }
        public bool IsUserGseture { get; set; }
        public bool IsRequestRedirected { get; set; }

        /// <summary>
        /// Hook for subclasses, run after the navigation properties are set; the default false lets
        /// navigation proceed, while true cancels it.
        /// </summary>
        public virtual bool BeforeBrowse()
        {
            return false;
        }

        public override bool OnBeforeBrowse(IWebBrowser webbrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool IsRequestRedirected)
        {
            EplWebControlWebbrowser = webbrowser;
            EplWebControlBrowser = browser;
            EplWebControlFrame = frame;
            EplWebControlWebRequest = request;
            IsUserGseture = userGesture;
            this.IsRequestRedirected = IsRequestRedirected;
            return BeforeBrowse();
        }

        /// <summary>
        /// Targets EplWebControlWebbrowser, which only OnBeforeBrowse sets, so call it after at
        /// least one navigation.
        /// </summary>
        public void EplExecuteScriptAsync(string script)
        {
            WebControlScriptManager.WebControlExecuteScriptAsync(EplWebControlWebbrowser, script);
        }

        public void EplExecuteScriptAsync(string methodName, params object[] args)
        {
            WebControlScriptManager.WebControlExecuteScriptAsync(EplWebControlWebbrowser, methodName, args);
        }

        public static void EplExecuteJavaScriptAsync(EplWebControl webControl, string code, string scriptUrl = "about:blanc", int startLine = 1)
        {
            WebControlScriptManager.WebControlExecuteJavaScriptAsync(webControl, code, scriptUrl, startLine);
        }
    }

    public class WebControlScriptManager
    {
        public static void WebControlExecuteScriptAsync(IWebBrowser webBrowser, string script) { webBrowser.ExecuteScriptAsync(script); }
        /// <summary>
        /// CefSharp builds the call from the method name and encodes args as JavaScript values, so
        /// callers pass no script text.
        /// </summary>
        public static void WebControlExecuteScriptAsync(IWebBrowser webBrowser, string methodName, params object[] args)
        {
            webBrowser.ExecuteScriptAsync(methodName, args);
        }

        public static void WebControlExecuteJavaScriptAsync(EplWebControl webControl, string code, string scriptUrl = "about:blanc", int startLine = 1)
        {
            // Null-conditional calls make this a silent no-op when the control is null or yields
            // no main frame.
            webControl?.GetMainFrame()?.ExecuteJavaScriptAsync(code, scriptUrl, startLine);
        }

        public static async Task<EplJavascriptResponse> WebControlEvaluateScriptAsync(IWebBrowser webBrowser, string script,
            TimeSpan? timeout = null, bool useImmediatelyInvokedFuncExpression = false)
        {
            // The raw CEF response is wrapped so callers see only EplJavascriptResponse.
            return new EplJavascriptResponse(await webBrowser.EvaluateScriptAsync(script, timeout, useImmediatelyInvokedFuncExpression));
        }

        public static bool TryGetCallbackFromObject(object objCallback, out EplJavascriptCallback eplJavascriptCallback)
        {
            // Only an IJavascriptCallback is wrapped; any other object, including null, yields
            // false and a null out value.
            if (objCallback is IJavascriptCallback)
            {
                eplJavascriptCallback = new EplJavascriptCallback((IJavascriptCallback)objCallback);
                return true;
            }
            else
            {
                eplJavascriptCallback = null;
                return false;
            }
        }
    }

    public static class WebControlState
    {
        public static CefState Default
        {
            get
            {
                return CefState.Default;
            }
        }

        public static CefState Enabled
        {
            get
            {
                return CefState.Enabled;
            }
        }

        public static CefState Disabled
        {
            get
            {
                return CefState.Disabled;
            }
        }
    }
}
