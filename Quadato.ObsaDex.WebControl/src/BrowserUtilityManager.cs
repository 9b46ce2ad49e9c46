using CefSharp.Wpf;
using System;
using System.Collections.Generic;
using CefSharp;

namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// Only one instance per appdomain
    /// </summary>
    public class BrowserUtilityManager
    {
        #region @var

        /// <summary>
        /// A Blank page with no content for newly created tabs.
        /// </summary>
        public static readonly string BlankPage = "about:blank";

        /// <summary>
        /// List of all open browsers
        /// </summary>
        protected static readonly List<ChromiumWebBrowser> ListOfBrowsers = new List<ChromiumWebBrowser>();

        public static IWebBrowser EplWebCtrWebBrowser { get; set; }

        public static string NameOfDlg { get; set; }
        public object BrowserConfig { get; set; }

        public static EplWebControl EplWebCtrBrowser { get; set; }


        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a browser to the list of open browsers.
        /// </summary>
        /// <param name="browser">The browser to add.</param>
        public virtual void AddBrowser(EplWebControl browser)
        {
            if (!ListOfBrowsers.Contains(browser))
            {
                ListOfBrowsers.Add(browser);
            }
        }


        /// <summary>
        /// Removes a browser from the list of open browsers.
        /// </summary>
        /// <param name="browser">The browser to remove.</param>
        public virtual void RemoveBrowser(EplWebControl browser)
        {
            if (ListOfBrowsers.Contains(browser as ChromiumWebBrowser))
            {
                ListOfBrowsers.Remove(browser);

                browser?.Dispose();
            }
        }

        /// <summary>
        /// Gets the url of the default page for a browser (user derives to
        /// implement)
        /// </summary>
        /// <returns>Returns the url of the default home page.</returns>
        public virtual string GetDefaultUrl(object browserConfig, string nameOfDlg)
        {
            return "";
        }

        /// <summary>
        /// commom initialization after control was created
        /// </summary>
        /// <param name="browser">Rerefrence to web control</param>
        /// <param name="nameOfDlg">Name of dialog</param>
        public virtual void PostInitBrowser(EplWebControl browser, string nameOfDlg)
        {
  
        }

        /// <summary>
        /// Register JS functions before the open the site
        /// </summary>
        /// <param name="nameOfDlg">Name of dialog</param>
        public virtual void RegisterJsObjects(string nameOfDlg)
        {

        }

        /// <summary>
        /// Shuts down the manager.
        /// </summary>
        public virtual void Shutdown(EplWebControl browser)
        {
            ListOfBrowsers.Remove(browser);
        }


        /// <summary>
        /// Redraws the content in all open views.
        /// </summary>
        public virtual void RedrawViews()
        {
            foreach (var browser in ListOfBrowsers)
            {
                if (browser.Visibility == System.Windows.Visibility.Visible && browser.IsBrowserInitialized) {
                    try
                    {
                        browser.Reload();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        #endregion
    }
}
