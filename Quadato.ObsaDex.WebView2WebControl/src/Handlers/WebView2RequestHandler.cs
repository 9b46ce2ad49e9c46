using System.Linq;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;

namespace Quadato.ObsaDex.WebView2WebControl.Handlers
{
    /// <summary>
    /// Navigation hook: derive and override BeforeBrowse (true cancels the navigation).
    /// </summary>
    public class WebView2RequestHandler
    {
        private readonly WebView2 m_WebView2;

        public WebView2RequestHandler(WebView2 webView2)
        {
            m_WebView2 = webView2;
            webView2.NavigationStarting += (sender, e) => e.Cancel = BeforeBrowse(e.Uri);
        }

        public virtual bool BeforeBrowse(string link)
        {
            return false;
        }

        /// <summary>
        /// Runs "methodName(arg1, arg2, ...)" in the page, the arguments JSON-encoded.
        /// </summary>
        public void EplExecuteScriptAsync(string methodName, params object[] args)
        {
            _ = m_WebView2.ExecuteScriptAsync(methodName + "(" + string.Join(", ", args.Select(a => JsonConvert.SerializeObject(a))) + ")");
        }
    }
}
