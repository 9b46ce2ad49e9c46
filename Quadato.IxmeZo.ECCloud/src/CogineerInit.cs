/*
 * Prepares embedded browsers for the cloud pages. It registers a fresh instance of each handler
 * under a fixed script name, either as WebView2 host objects or as CefSharp bound objects. Page
 * scripts can then reach the archive import, project, macro data, settings, RPC, version,
 * configuration and translation services. Init also inserts the auto-export setting, registers the
 * project and RPC services once in the instance registry, and stores the current dispatcher in a
 * static field.
 */
using System.Windows.Threading;
using CefSharp;
using Quadato.EC.Contracts.Common;
using Quadato.EC.Contracts.Generator;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EC;
using Quadato.IxmeZo.ECCloud.DispatchingHelper;
using Quadato.IxmeZo.ECCloud.UI;
using Quadato.IxmeZo.ECCloud.UI.BrowserBinding;
using Quadato.ObsaDex.WebView2WebControl;
using Microsoft.Web.WebView2.Wpf;

namespace Quadato.IxmeZo.ECCloud
{
    internal class CogineerInit
    {
        /// <summary>
        /// Each Init call overwrites this with the dispatcher of the thread that ran it, so the
        /// last caller wins.
        /// </summary>
        public static Dispatcher Dispatcher;

        internal static void InitWv2Browser(EplWebView2WebControl webBrowser)
        {
            // The registry and dispatcher are set up before the handlers are exposed to the page.
            Init();
            AddHostObjectsToScripts(webBrowser);
        }

        private static void AddHostObjectsToScripts(EplWebView2WebControl webBrowser)
        {
            // Nothing is exposed while the control's core has not been created yet.
            if (((WebView2)webBrowser)?.CoreWebView2 == null) return;
            AddHostObjectsToScripts(((WebView2)webBrowser).CoreWebView2);
        }

        internal static void AddHostObjectsToScripts(Microsoft.Web.WebView2.Core.CoreWebView2 coreWebView2)
        {
            if (coreWebView2 == null) return;
            // Each call creates new handler instances, so separate browsers never share handler
            // objects. These names must match the names that the page scripts look up.
            coreWebView2.AddHostObjectToScript("edzHandler", new EdzHandler());
            coreWebView2.AddHostObjectToScript("ebuildChunkedEdzHandler", new ChunkedEdzHandler());
            coreWebView2.AddHostObjectToScript("projectProvider", new ProjectProviderHandler());
            coreWebView2.AddHostObjectToScript("cloudMacroDataProvider", new CloudMacroDataHandler());
            coreWebView2.AddHostObjectToScript("settingsProvider", new SettingsProviderHandler());
            coreWebView2.AddHostObjectToScript("rpcProvider", new RpcProviderHandler());
            coreWebView2.AddHostObjectToScript("versionProvider", new VersionProviderHandler());
            coreWebView2.AddHostObjectToScript("configurationData", new ConfigurationDataHandler());
            coreWebView2.AddHostObjectToScript("cogineerTranslation", new TranslationHandler());
        }

        internal static void InitBrowser(IWebBrowser webBrowser)
        {
            CefSharpSettings.WcfEnabled = true;
            // Legacy binding makes the registered objects available to scripts without an explicit
            // bind call from the page.
            webBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            webBrowser.JavascriptObjectRepository.Register("edzHandler", new EdzHandler());
            webBrowser.JavascriptObjectRepository.Register("ebuildChunkedEdzHandler", new ChunkedEdzHandler());
            webBrowser.JavascriptObjectRepository.Register("projectProvider", new ProjectProviderHandler());
            webBrowser.JavascriptObjectRepository.Register("cloudMacroDataProvider", new CloudMacroDataHandler());
            webBrowser.JavascriptObjectRepository.Register("settingsProvider", new SettingsProviderHandler());
            webBrowser.JavascriptObjectRepository.Register("rpcProvider", new RpcProviderHandler());
            webBrowser.JavascriptObjectRepository.Register("versionProvider", new VersionProviderHandler());
            webBrowser.JavascriptObjectRepository.Register("configurationData", new ConfigurationDataHandler());
            webBrowser.JavascriptObjectRepository.Register("cogineerTranslation", new TranslationHandler());
            Init();
        }

        internal static void Init()
        {
            var setting = new Settings();
            setting.AddBoolSetting("USER.Quadato@IxmeZo@EC.AutoExportMacros", new[] { true }, ISettings.CreationFlag.Insert);

            InitRepository();

            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        private static void InitRepository()
        {
            var currentDispatcher = Dispatcher.CurrentDispatcher;

            // The first registration wins: an implementation already in the registry is kept.
            // Repeated Init calls therefore reuse the services bound to the first dispatcher seen.
            if (InstanceRegistry.GetImplementationOrNull<IProjectService>() == null)
            {
                InstanceRegistry.SetImplementation(typeof(IProjectService), new ProjectService(currentDispatcher));
            }

            if (InstanceRegistry.GetImplementationOrNull<IRpcProvider>() == null)
            {
                InstanceRegistry.SetImplementation(typeof(IRpcProvider), new RpcProvider(currentDispatcher));
            }
        }
    }
}
