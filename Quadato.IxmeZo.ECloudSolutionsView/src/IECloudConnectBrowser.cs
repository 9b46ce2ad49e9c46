/*
 * Declares a contract for connecting to a web view control and releasing it again.
 */
using Quadato.ObsaDex.WebView2WebControl;

namespace Quadato.IxmeZo.ECloudSolutionsView
{
    public interface IECloudConnectBrowser
    {
        void Connect(EplWebView2WebControl WebBrowser);
        void Release(EplWebView2WebControl WebBrowser);
    }
}
