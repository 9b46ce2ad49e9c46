using CefSharp;
using CefSharp.Wpf;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Quadato.DorvaLix.Base;

namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// Handles popups and sets the parameter of popup windows.
    /// </summary>
    public class WebControlLifeSpanHandler : ILifeSpanHandler
    {
        private readonly string _openInDescendWindow = "openInP8";
        private readonly string _resourcePath = @"Pictures/QuadatoFavicon.ico";
        private const int WM_SETICON = 0x0080;
        [DllImport("User32.dll", CharSet = CharSet.Auto,
    CallingConvention = CallingConvention.StdCall)]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, int wParam,
    IntPtr lParam);

        /// <summary>
        /// Creates a new popup window.
        /// </summary>
        /// <returns>To use default popup window behaviour return false.
        /// To cancel popup creation return true</returns>
        /// <param name="browserControl">The web control</param>
        /// <param name="browser">The browser that is creating the popup</param>
        /// <param name="frame">The frame</param>
        /// <param name="targetUrl">URL to be loaded in the popup window</param>
        /// <param name="targetFrameName">popup window name. You can specify it
        /// while using window.open()</param>
        /// <param name="targetDisposition"></param>
        /// <param name="userGesture">True if the popup was requested via a user gesture</param>
        /// <param name="popupFeatures"></param>
        /// <param name="windowInfo">window information</param>
        /// <param name="browserSettings">browser settings</param>
        /// <param name="noJavascriptAccess">True if the new browser should not have access to the
        /// opening browser via the DOM window object</param>
        /// <param name="newBrowser">the new ChromiumWebBrowser instance. If it's null, a normal popup is created</param>
        public bool OnBeforePopup (IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName,
            WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo,
            IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            try
            {
                // targetDisposition == WindowOpenDisposition.NewPopup means that the popup is created because of
                // JavaScript's window.open()
                // see http://www.magpcss.org/ceforum/apidocs3/projects/(default)/cef_window_open_disposition_t.html
                if (targetDisposition == WindowOpenDisposition.NewPopup)
                {
                    // If the browser doesn't have access to the parent window, we create a new parent window as well.
                    newBrowser = CreatePopupWindow(browserControl, targetFrameName, windowInfo);
                    // return false to perform the default handling (create popup window)
                    return false;
                }
                // the popup is created because the link has target="_blank"
                else
                {
                    // a target frame named for opening in a descendant window gets the default popup handling
                    if (string.Equals(targetFrameName, _openInDescendWindow, StringComparison.OrdinalIgnoreCase))
                    {
                        newBrowser = null;
                        return false;
                    }
                    if (Uri.TryCreate(targetUrl, UriKind.Absolute, out Uri targetUri) &&
                        (targetUri.Scheme == Uri.UriSchemeHttp || targetUri.Scheme == Uri.UriSchemeHttps))
                    {
                        WebControlHelper.OpenPageInDefaultBrowser(targetUri.AbsoluteUri);
                    }
                }
            }
            catch (Exception e)
            {
                WebControlHelper.FixMessage(string.Format(WebControlHelper.Resources.CannotOpenPageInNewTab, e.Message), MessageLevel.mlError);
            }

            // we don't want to open a new web browser in the same window and we don't want
            // to open a popup window (this is a workaround to avoid a white screen to appear)
            newBrowser = null;
            return true;
        }

        /// <summary>
        /// Creates a new web control hosted in a popup window.
        /// </summary>
        /// <param name="browserControl">New web control is created associated with this browser.
        /// It is necessary in order to get access the popup window.</param>
        /// <param name="targetFrameName"></param>
        /// <param name="windowInfo">windowInfo for passing from parameter of OnBeforePopup</param>
        /// <returns>New web control that is created in this method.</returns>
        private IWebBrowser CreatePopupWindow (IWebBrowser browserControl, string targetFrameName, IWindowInfo windowInfo)
        {
            // Create the ChromiumWebBrowser instance in this thread's context
            // because in our scenario we have hidden browser
            var browser = browserControl as ChromiumWebBrowser;
            ChromiumWebBrowser popupBrowser = null;

            double windowX = windowInfo.X == int.MinValue ? double.NaN : windowInfo.X;
            double windowY = windowInfo.Y == int.MinValue ? double.NaN : windowInfo.Y;
            double windowWidth = windowInfo.Width == int.MinValue ? double.NaN : windowInfo.Width;
            double windowHeight = windowInfo.Height == int.MinValue ? double.NaN : windowInfo.Height;

            browser.Dispatcher.Invoke(() =>
            {
                var owner = Window.GetWindow(browser);

                popupBrowser = new ChromiumWebBrowser();

                popupBrowser.SetAsPopup();
                // This is done because look and feel of popup is set by user, not by the application.
                popupBrowser.LifeSpanHandler = this;

                Window popup = new Window
                {
                    Left = windowX,
                    Top = windowY,
                    Width = windowWidth,
                    Height = windowHeight,
                    Content = popupBrowser,
                    Owner = owner,
                    Title = targetFrameName
                };
                var popupWindowInteropHelper = new WindowInteropHelper(popup);
                var hostHandle = popupWindowInteropHelper.EnsureHandle();
                windowInfo.SetAsWindowless(hostHandle);

                popup.Closed += delegate (object sender, EventArgs e)
                {
                    if (sender is Window window && window.Content is IWebBrowser webBrowser)
                    {
                        // As soon as the web control is disposed, the popup is already closed and cannot be used anymore.
                        webBrowser.Dispose();
                        webBrowser = null;
                    }
                };
            });

            return popupBrowser;
        }

        /// <summary>
        /// Links the newly created web control with EplWebControl. Shows the popup window.
        /// </summary>
        /// <param name="browserControl">EplWebControl that has associated popup window created with the given browser</param>
        /// <param name="browser">Browser the popup is created with.</param>
        public void OnAfterCreated (IWebBrowser browserControl, IBrowser browser)
        {
            if (!browser.IsDisposed && browser.IsPopup)
            {
                // While this is a popup it is implied that it's PopupChromiumWebBrowser 
                // that is EplWebControl and should be created in the specific thread context.
                var webBrowser = browserControl as ChromiumWebBrowser;

                webBrowser.Dispatcher.Invoke(() =>
                {
                    // sonst is der desktopicon in der startleiste
                    if (string.Equals(browser.MainFrame.Name, _openInDescendWindow, StringComparison.OrdinalIgnoreCase))
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        Uri iconUri = new Uri(string.Format("pack://application:,,,/{0};component/{1}", assembly.GetName().Name, _resourcePath), UriKind.RelativeOrAbsolute);

                        System.Windows.Forms.NotifyIcon nIcon = new System.Windows.Forms.NotifyIcon();

                        // If you do not specify the package as the authority of the pack URI, the pack URI is
                        // expected to conform to the following syntax: pack:///<container_file_path>/<content_file_path>
                        using (Stream iconStream = System.Windows.Application.GetResourceStream(iconUri)?.Stream)
                        {
                            if (iconStream != null)
                            {
                                nIcon.Icon = new System.Drawing.Icon(iconStream);

                                SendMessage(browser.GetHost().GetWindowHandle(), WM_SETICON, 0, nIcon.Icon.Handle);
                            }
                        }
                        nIcon.Dispose();
                    }

                    var window = Window.GetWindow(webBrowser);
                    if (window != null && window.Content == browserControl)
                    {
                        window.Show();
                    }
                });
            }
        }

        /// <summary>
        /// Indicates whether the specified window can be closed again.
        /// <returns>Always returns false, because in our scenario user can not close popup accidentally
        /// <para>During a customed window destroy (using<c>window.destroy()</c> on javascript), this method will be called before the window is destroyed
        /// for that scenario, the return value is ignored and the window is destroyed regardless of the return value.</para>
        /// Use Dialog handler to handle close, changed CefSharp 47
        /// <para>Go to http://cefsharp.github.io/api/66.0.0/html/T_CefSharp_Handler_LifeSpanHandler.htm for further information</para>
        /// </returns>
        /// </summary>
        /// <param name="browserControl">The web control to be closed</param>
        /// <param name="browser">Browser that wants to close</param>
        public bool DoClose (IWebBrowser browserControl, IBrowser browser)
        {
            return false;
        }

        /// <summary>
        /// Closes certain popup window.
        /// </summary>
        /// <param name="browserControl">The web control associated with it.</param>
        /// <param name="browser">Browser that wants to close</param>
        public void OnBeforeClose (IWebBrowser browserControl, IBrowser browser)
        {
            if (!browser.IsDisposed && browser.IsPopup)
            {
                var owner = browserControl as ChromiumWebBrowser;

                owner.Dispatcher.Invoke(() =>
                {
                    // Get Window that contains this browserControl.
                    var window = Window.GetWindow(owner);
                    if (window != null && window.Content == browserControl)
                    {
                        window.Close();
                    }
                });
            }
        }
    }
}
