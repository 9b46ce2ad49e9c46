/*
 * Process-wide static state for WebView2: two flags, the current web control, and a factory that
 * binds script callbacks to that control.
 */
using Microsoft.Web.WebView2.Wpf;
using Quadato.ObsaDex.WebView2WebControl.Internals;
using Quadato.ObsaDex.WebView2WebControl.HostObjects;

namespace Quadato.ObsaDex.WebView2WebControl
{
    /// <summary>
    /// Helper Class to get access to certain WebView2 Member functions.
    /// </summary>
    public static class Wv2
    {
        public static bool IsInitialized { get; set; }
        public static bool IsShutDown { get; set; }

        /// <summary>
        /// Assigned when an EplWebView2WebControl finishes core initialization; null before any
        /// control has done so, unless set elsewhere.
        /// </summary>
        public static WebView2 WebControl { get; set; }

        public static IJavascriptCallback RegisterJsCallback(object target)
        {
            // WebControl is read at call time, so the proxy is bound to whichever control is
            // current then.
            return new JavascriptCallbackProxy(WebControl, target);
        }
    }
}
