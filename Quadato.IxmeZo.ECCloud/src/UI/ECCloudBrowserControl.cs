/*
 * Derives the WebView2 control used by the configurator markup, adding no behavior of its own.
 */
using Quadato.IxmeZo.EC;
using Quadato.ObsaDex.WebView2WebControl;
using Microsoft.Web.WebView2.Wpf;
using System.Windows;

namespace Quadato.IxmeZo.ECCloud.UI
{
    public class ECCloudBrowserControl : EplWebView2WebControl
    {
        /*
         *  Custom WebView2WebControl.
         *  May apply browser specific settings.
         */
    }
}
