/*
 * Keeps the set of live WebView2 browsers and prepares each one for its dialog. PostInitBrowser
 * registers a browser and subscribes to core initialisation. When the core is ready, the handler
 * turns off default context menus, adds the host objects bound for the dialog in BrowserRepository
 * and, if the page is still blank, navigates to the configured or installed start page. The
 * handler takes the browser from its sender and the dialog name kept for that browser.
 * RedrawViews reloads every registered browser that is shown.
 */
using System;
using System.Collections.Generic;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WebView2WebControl;

namespace Quadato.IxmeZo.EC.UI
{
    public static class BrowserUtility
    {
        /// <summary>
        /// These are the browsers RedrawViews reloads. AddBrowser keeps the entries unique.
        /// </summary>
        private static readonly List<EplWebView2WebControl> ListOfBrowsers = new List<EplWebView2WebControl>();
        private static EplWebView2WebControl _eplWebView2;
        private static string _nameOfDlg = string.Empty;
        private static readonly Dictionary<EplWebView2WebControl, string> DialogNames = new Dictionary<EplWebView2WebControl, string>();
        public const string BlankPage = "about:blank";

        private static void AddBrowser(EplWebView2WebControl browser)
        {
            if (!ListOfBrowsers.Contains(browser))
                ListOfBrowsers.Add(browser);
        }

        /// <summary>
        /// The browser is disposed only when it was registered, so a second call for the same
        /// browser does nothing.
        /// </summary>
        internal static void RemoveBrowser(EplWebView2WebControl browser)
        {
            if (ListOfBrowsers.Contains(browser))
            {
                ListOfBrowsers.Remove(browser);
                browser?.Dispose();
            }
        }

        /// <summary>
        /// Return the default url based on installation path
        /// </summary>
        /// <param name="browserConfig">The browser config to get the url for.</param>
        /// <param name="nameOfDialog">The name of the dialog.</param>
        /// <returns>Url of configurator start page</returns>
        public static string GetDefaultUrl(BrowserConfiguration browserConfig, string nameOfDialog)
        {
            if (!string.IsNullOrEmpty(browserConfig.Url))
                return browserConfig.Url;

            string cogineerFolder = Utility.GetAddonUiPath(Utility.AddonType.Cogineer);
            // Without an addon UI folder, the page in the temporary folder is not tried.
            if (string.IsNullOrEmpty(cogineerFolder))
                return BrowserUtility.BlankPage;

            var htmlPath = System.IO.Path.Combine(cogineerFolder, nameOfDialog, "index.html");
            if (!System.IO.File.Exists(htmlPath))
                htmlPath = PathMap.SubstitutePath($@"$(TMP)\OneEEC\{nameOfDialog}.html");

            if (System.IO.File.Exists(htmlPath))
                return "file://" + htmlPath;
            else
                return BrowserUtility.BlankPage;
        }

        /// <summary>
        /// Initializing of the input browser control. Has to be called after the NewUI-Browser
        /// "Initialized" event was called.
        /// </summary>
        /// <param name="browser">The Browser object to initialize</param>
        /// <param name="nameOfDialog">The unique dialog name corresponding to this browser</param>
        public static void PostInitBrowser(EplWebView2WebControl browser, string nameOfDialog)
        {
            _eplWebView2 = browser;
            AddBrowser(browser);
            //Add custom keyboard commands
            _ = new WebKeyboardHandler(browser);

            //Register javascript objects and initialize address once the browser core is ready

            _nameOfDlg = nameOfDialog;
            DialogNames[browser] = nameOfDialog;
            browser.CoreWebView2InitializationCompleted += Browser_CoreWebView2InitializationCompleted;
        }

        /// <summary>
        /// Host objects are registered before InitBrowserSource navigates, so they are already in
        /// place when the start page loads.
        /// </summary>
        private static void Browser_CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            var browser = (EplWebView2WebControl)sender;
            browser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
            RegisterJsObjects(browser.CoreWebView2, DialogNames[browser]);
            InitBrowserSource(browser, DialogNames[browser]);
        }

        public static void InitBrowserSource(EplWebView2WebControl browser, string dialogname)
        {
            var browserConfig = BrowserRepository.GetBrowserConfiguration(dialogname);

            // Only a blank browser is navigated, so a page that is already loaded is not replaced
            // when this runs again.
            if ((browser.Source?.OriginalString ?? BlankPage).Equals(BlankPage))
            {
                browser.Source = new Uri(GetDefaultUrl(browserConfig, dialogname));
            }
        }

        public static void RegisterJsObjects(Microsoft.Web.WebView2.Core.CoreWebView2 coreWebView2, string nameOfDlg = null)
        {
            // Without an explicit name, the dialog name stored by the latest PostInitBrowser call
            // is used.
            var browserConfig = nameOfDlg == null
                              ? BrowserRepository.GetBrowserConfiguration(_nameOfDlg)
                              : BrowserRepository.GetBrowserConfiguration(nameOfDlg);

            foreach (var entry in browserConfig.BindingsToJavascript.Dictionary)
            {
                try
                {
                    // An object that is rejected with ArgumentException is reported as an error,
                    // and the loop goes on with the remaining bindings.
                    coreWebView2.AddHostObjectToScript(entry.Key, entry.Value);
                }
                catch (ArgumentException e)
                {
                    new BaseException(e.Message, MessageLevel.Error).FixMessage();
                }
            }
        }

        /// <summary>
        /// Binds the same objects for a CefSharp browser. Each object is registered synchronously.
        /// WcfEnabled is a process-wide CefSharp setting, while legacy binding is set on this
        /// browser's repository only.
        /// </summary>
        public static void RegisterJsObjectsOffscreen(CefSharp.IWebBrowser browser, string nameOfDialog)
        {
            var browserConfig = BrowserRepository.GetBrowserConfiguration(nameOfDialog);
            var jsObjectRepository = browser.JavascriptObjectRepository;

            CefSharp.CefSharpSettings.WcfEnabled = true;
            jsObjectRepository.Settings.LegacyBindingEnabled = true;

            foreach (var entry in browserConfig.BindingsToJavascript.Dictionary)
            {
                // register as shared memory segment
                jsObjectRepository.Register(entry.Key, entry.Value, isAsync: false, options: null);

            }
        }

        /// <summary>
        /// Calls shutdown of the input browser control.
        /// </summary>
        /// <param name="browser">The browser to shutdown</param>
        public static void Shutdown(EplWebView2WebControl browser)
        {
            // Only unregisters the browser. Unlike RemoveBrowser, it does not dispose it.
            ListOfBrowsers.Remove(browser);
        }

        /// <summary>
        /// Reloads the display
        /// </summary>
        public static void RedrawViews()
        {
            foreach (var listOfBrowser in ListOfBrowsers)
            {
                // Hidden or uninitialised browsers are skipped. A failed reload is ignored so that
                // the remaining browsers are still reloaded.
                if (listOfBrowser.Visibility == System.Windows.Visibility.Visible && listOfBrowser.IsInitialized)
                {
                    try
                    {
                        listOfBrowser.Reload();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
        }
    }
}
