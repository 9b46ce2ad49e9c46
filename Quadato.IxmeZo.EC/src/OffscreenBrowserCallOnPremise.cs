/*
 * Configures the offscreen runner for on-premise use. An import counts as running while the
 * generator provider reports one, and the browser gets the objects BrowserUtility registers for
 * "ConfiguratorUI". Messages carry the menu-node text as their prefix, and no extra browser
 * arguments are added.
 */
using Quadato.ECBridge;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.ObsaDex.WebView2WebControl.Helper;
using Quadato.IxmeZo.EC.Generator;
using Quadato.IxmeZo.EC.UI;

namespace Quadato.IxmeZo.EC
{
    internal class OffscreenBrowserCallOnPremise : OffscreenBrowserCallBase
    {
        protected override bool IsImportRunning()
        {
            return GeneratorProvider.IsGeneratorRunning();
        }

        protected override void InitBrowser()
        {
            BrowserUtility.RegisterJsObjects(_webView2.CoreWebView2, "ConfiguratorUI");
        }

        protected override string GetMessagePrefix()
        {
            return XEcResstringProvider.GetMenuNode();
        }

        protected override string GetAdditionalBrowserArguments()
        {
            return null;
        }
    }
}
