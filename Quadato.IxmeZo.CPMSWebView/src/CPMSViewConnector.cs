/*
 * Exposes a P8InsertCallback to page script as p8insertcallback. Nothing happens if the control or
 * its CoreWebView2 is not available yet, and Release has nothing to undo.
 */
using System.Net.Http;
using Quadato.IxmeZo.ECloudSolutionsView;
using Quadato.ObsaDex.WebView2WebControl;
using Microsoft.Web.WebView2.Core;

namespace Quadato.IxmeZo.CPMSWebView
{
    public class CPMSViewConnector : IECloudConnectBrowser
    {
        public void Connect(EplWebView2WebControl? webBrowser)
        {
            if (webBrowser?.CoreWebView2 == null)
                return;
 
            webBrowser.CoreWebView2.AddHostObjectToScript("p8insertcallback", new P8InsertCallback());
        }

        public void Release(EplWebView2WebControl? webBrowser)
        {
            //No implementation necessary
        }
    }
}
