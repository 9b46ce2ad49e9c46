/*
 * Lets other code configure the two cloud dialogs before they open. Bindings and start URLs go
 * into the named configuration for the designer, the configurator, or both when the type is All.
 * The browser utility reads a configuration when a browser's core finishes initializing.
 */
using Quadato.EC.Contracts.UI;
using Quadato.IxmeZo.EC;
using Quadato.ObsaDex.WebView2WebControl;
using Microsoft.Web.WebView2.Wpf;
using System.Windows;

namespace Quadato.IxmeZo.ECCloud.UI
{
    public class BrowserService // BinderForWebBrowseDialog
    {
        public void BindObjectToJavaScript(DialogType type, string sNameOfJsClass, object obj)
        {
            // These are two separate if statements rather than else-if, so All updates both
            // dialogs.
            if (type == DialogType.EcDesigner || type == DialogType.All)
            {
                BrowserRepository.GetBrowserConfiguration("CloudDesignerUI").BindingsToJavascript.AddBinding(sNameOfJsClass, obj);
            }

            if (type == DialogType.EcConfigurator || type == DialogType.All)
            {
                BrowserRepository.GetBrowserConfiguration("CloudConfiguratorUI").BindingsToJavascript.AddBinding(sNameOfJsClass, obj);
            }
        }

        public void SetStartUrl(DialogType type, string url)
        {
            if (type == DialogType.EcDesigner || type == DialogType.All)
            {
                BrowserRepository.GetBrowserConfiguration("CloudDesignerUI").Url = url;
            }

            if (type == DialogType.EcConfigurator || type == DialogType.All)
            {
                BrowserRepository.GetBrowserConfiguration("CloudConfiguratorUI").Url = url;
            }
        }
    }
}
