/*
 * Records host objects and start URLs in BrowserRepository so that BrowserUtility can apply them
 * when a browser core finishes initialising. Nothing here touches a live browser.
 */
using Quadato.EC.Contracts.UI;

namespace Quadato.IxmeZo.EC.UI
{
    /// <summary>
    /// <see cref="IBrowserService"/>
    /// </summary>
    public class BrowserService : IBrowserService
    {
        /// <summary>
        /// <see cref="IBrowserService.BindObjectToJavaScript"/>
        /// </summary>
        public void BindObjectToJavaScript(DialogType type, string sNameOfJsClass, object obj)
        {
            // The binding goes into both the TypicalUI and ConfiguratorUI configurations whatever
            // type is passed, so the scripts of either dialog can reach the object.
            BrowserRepository.GetBrowserConfiguration("TypicalUI").BindingsToJavascript.AddBinding(sNameOfJsClass, obj);
            BrowserRepository.GetBrowserConfiguration("ConfiguratorUI").BindingsToJavascript.AddBinding(sNameOfJsClass, obj);
        }

        /// <summary>
        /// <see cref="IBrowserService.SetStartUrl"/>
        /// </summary>
        public void SetStartUrl(DialogType type, string url)
        {
            // Both sets both URLs. A URL set here takes precedence over the installed default in
            // GetDefaultUrl.
            if (type == DialogType.TypicalDialog || type == DialogType.Both)
                BrowserRepository.GetBrowserConfiguration("TypicalUI").Url = url;
            if (type == DialogType.Configurator || type == DialogType.Both)
                BrowserRepository.GetBrowserConfiguration("ConfiguratorUI").Url = url;
        }
    }
}
