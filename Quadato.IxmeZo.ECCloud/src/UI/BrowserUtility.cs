/*
 * Connects embedded browsers to their dialog configuration. After creation a browser is tracked
 * and given the keyboard handler. Once its core is ready it receives the configured host objects
 * and navigates to the configured URL or to a local index page. The browser most recently passed
 * in and its dialog name are kept in static fields; the initialization handler serves its sender
 * under the dialog name kept for that browser.
 * Removing a tracked browser disposes it; drag and drop only sets cursor effects.
 */
using Quadato.IxmeZo.EC;
using Quadato.ObsaDex.WebView2WebControl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

#pragma warning disable CS1591

namespace Quadato.IxmeZo.ECCloud.UI
{
    public class BrowserUtility
    {
        // list of all created browsers to release properly if they are replaced or deleted
        private static readonly List<EplWebView2WebControl> ListOfBrowsers = new List<EplWebView2WebControl>();
        private static EplWebView2WebControl _eplWebView2 = null;
        private static string _nameOfDlg = string.Empty;
        private static readonly Dictionary<EplWebView2WebControl, string> DialogNames = new Dictionary<EplWebView2WebControl, string>();

        private static void AddBrowser(EplWebView2WebControl browser)
        {
            if (!ListOfBrowsers.Contains(browser))
            {
                ListOfBrowsers.Add(browser);
            }
        }

        internal static void RemoveBrowser(EplWebView2WebControl browser)
        {
            if (ListOfBrowsers.Contains(browser))
            {
                // Disposal happens only for tracked browsers, so removing the same browser a
                // second time does nothing.
                ListOfBrowsers.Remove(browser);
                ((HwndHost)browser)?.Dispose();
            }
        }

        /// <summary>
        /// This method is used to initialize the web-browser after creation.
        /// It registers the keyboard handler and, once the browser core is ready,
        /// adds the objects that are needed by the JavaScript and navigates
        /// to the start page.
        /// </summary>
        public static void PostInitBrowser(EplWebView2WebControl browser, string nameOfDialog)
        {
            _eplWebView2 = browser;
            _nameOfDlg = nameOfDialog;
            DialogNames[browser] = nameOfDialog;

            AddBrowser(browser);

            new WebKeyboardHandler(browser);
            // Host objects need CoreWebView2, which exists only after initialization completes, so
            // binding waits for this event.
            _eplWebView2.CoreWebView2InitializationCompleted += Browser_CoreWebView2InitializationCompleted;


        }
        private static void Browser_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            var browser = (EplWebView2WebControl)sender;
            JavaScriptObjectRepository(browser, DialogNames[browser]);
        }


        private static void JavaScriptObjectRepository(EplWebView2WebControl _eplWebView2, string _nameOfDlg)
        {
            BrowserConfiguration _currentConfiguration = BrowserRepository.GetBrowserConfiguration(_nameOfDlg);

            var bindingRepository = _currentConfiguration.BindingsToJavascript;
            foreach (var kvp in bindingRepository.Dictionary)
            {
                _eplWebView2.CoreWebView2.AddHostObjectToScript(kvp.Key, kvp.Value);
            }

            // An empty configured URL falls back to index.html in a subfolder named after the
            // dialog, under the cloud add-on UI folder. If that folder or file is missing, no
            // navigation happens.
            if (!string.IsNullOrEmpty(_currentConfiguration.Url))
            {
                _eplWebView2.Source = new Uri(_currentConfiguration.Url);
            }
            else
            {
                var addonUiPath = Utility.GetAddonUiPath(Utility.AddonType.CogineerCloud);
                var htmlFile = string.IsNullOrEmpty(addonUiPath) ? null : Path.Combine(addonUiPath, _nameOfDlg, "index.html");
                if (File.Exists(htmlFile))
                {
                    _eplWebView2.Source = new Uri($"file://{htmlFile}");
                }
            }
        }


        public static void Shutdown(EplWebView2WebControl browser)
        {
            // Only stops tracking the browser; unlike RemoveBrowser, it does not dispose it.
            ListOfBrowsers.Remove(browser);
        }

        public static void DragEnter(object sender, DragEventArgs e)
        {
            // A move is allowed only for data that carries the application-specific clipboard
            // format and comes from another element. Anything else shows the no-drop cursor.
            if (!e.Data.GetDataPresent("CF_QUADATO_ENF_5A687CBB-56E5-49F8-BB74-4A59D42454BE") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
            else
            {
                e.Effects = DragDropEffects.Move;
            }
        }

        public static void Drop(object sender, DragEventArgs e)
        {
            // Don't do anything - we do not support Drag'n Drop
        }
    }
}
