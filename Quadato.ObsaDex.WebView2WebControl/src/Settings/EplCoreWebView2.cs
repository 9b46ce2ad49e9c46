/*
 * Static holders for one shared WebView2 settings object and environment; both start null and any
 * code may set them.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace Quadato.ObsaDex.WebView2WebControl.Settings
{
    public static class EplCoreWebView2
    {
        public static CoreWebView2Settings WebView2Settings { get; set; }
        public static CoreWebView2Environment WebView2Environment { get; set; }
    }
}
