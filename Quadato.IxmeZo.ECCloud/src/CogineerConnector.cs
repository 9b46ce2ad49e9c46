/*
 * Connects an embedded browser by running the shared setup and exposing the script host objects;
 * releasing it does nothing.
 */
using Quadato.IxmeZo.ECloudSolutionsView;
using Quadato.ObsaDex.WebView2WebControl;

namespace Quadato.IxmeZo.ECCloud
{
    public class CogineerConnector : IECloudConnectBrowser
    {
        public void Connect(EplWebView2WebControl webBrowser)
        {
            CogineerInit.InitWv2Browser(webBrowser);
        }

        public void Release(EplWebView2WebControl webBrowser)
        {
        }
    }
}
