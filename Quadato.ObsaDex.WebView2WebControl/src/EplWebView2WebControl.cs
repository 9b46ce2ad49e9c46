/*
 * Hosts web content in a WPF WebView2 control that is wired into the application framework. The
 * constructor runs the shared initializer and hooks WPF lifecycle events. The first control
 * constructed also subscribes, through a static event object, to the framework's module-manager
 * exit event, which shuts the WebView2 runtime down. Once the core is ready, the control attaches
 * handlers for new windows, downloads, basic authentication and navigation results. It also
 * exposes two host objects to page script and publishes itself as Wv2.WebControl. Each Source
 * change updates the app caption and runs the registered address callbacks, and a failed
 * navigation is replaced by a generated HTML error page.
 */
using Quadato.ObsaDex.WebView2WebControl.Helper;
using Quadato.ObsaDex.WebView2WebControl.Handlers;
using Quadato.ObsaDex.WebView2WebControl.HostObjects;
using Quadato.ObsaDex.WebView2WebControl.Internals;
using Quadato.ObsaDex.WebView2WebControl.Settings;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.IO;
using Quadato.DorvaLix.ApplicationFramework;
using Microsoft.Web.WebView2.Core;
using System.Windows.Controls;
using System.IO.Ports;
using Quadato.DorvaLix.Base;
using System.Security.Cryptography;

namespace Quadato.ObsaDex.WebView2WebControl
{
    public class EplWebView2WebControl : WebView2
    {
        /// <summary>
        /// Notification wird benötigt um die WebView2 Prozesse sauber zu beenden, bevor man E+P ausstartet.
        /// </summary>
        private static Quadato.DorvaLix.ApplicationFramework.EventHandler m_OnQuadatoExitEvent = null;

        //List of all registered address changed actions
        private List<OnAddresChangedAction> m_listOnAddressChanged = new List<OnAddresChangedAction>();

        /// <summary>
        /// newValue is passed by ref, so an action may replace it and every later action in the
        /// list sees the replaced value.
        /// </summary>
        public delegate void OnAddresChangedAction(string oldValue, ref string newValue);

        public EplWebView2WebControl() : base()
        {
            EplWebView2Initializer.Initialize(this);

            // Only the first construction creates and subscribes the event object, so the exit
            // handler is attached once per process rather than once per control.
            if (m_OnQuadatoExitEvent == null)
            {
                m_OnQuadatoExitEvent = new Quadato.DorvaLix.ApplicationFramework.EventHandler();
                m_OnQuadatoExitEvent.SetEvent("onAfModuleManagerExit.String.");
                m_OnQuadatoExitEvent.QuadatoEvent += onQuadatoExitEventHandler;
            }

            var controlKeyboardHandler = new WebControlKeyboardHandler(this);

            AttachControlEventHandlers(this);
        }

        /// <summary>
        /// Add necessary event handlers.
        /// </summary>
        public void AttachControlEventHandlers(EplWebView2WebControl eplWebView2WebControl)
        {
            eplWebView2WebControl.CoreWebView2InitializationCompleted += EplWebView2WebControl_CoreWebView2InitializationCompleted;
            eplWebView2WebControl.Loaded += EplWebView2WebControl_Loaded;
            eplWebView2WebControl.Unloaded += EplWebView2WebControl_Unloaded;
            eplWebView2WebControl.IsVisibleChanged += EplWebView2WebControl_IsVisibleChanged;
        }

        /// <summary>
        /// Overridable hook; the base class returns null, so no extra browser arguments come from
        /// here.
        /// </summary>
        public virtual string GetAdditionalBrowserArguments()
        {
            return null;
        }

        /// <summary>
        /// Overridable hook; the base class returns null for the user-data subpath.
        /// </summary>
        public virtual string GetUserDataSubpath()
        {
            return null;
        }

        #region EventHandlers
        private void EplWebView2WebControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A hidden control (tab switch, collapsed panel) is kept; the owning view disposes it
            // when it closes.
        }

        private void EplWebView2WebControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // can be used if needed
        }

        /// <summary>
        /// Event, wird beim Laden des Controls ausgeführt
        /// </summary>
        private void EplWebView2WebControl_Loaded(object sender, RoutedEventArgs e)
        {
            DisableSpellChecking();
        }


        #region OnAddressChanged

        /// <summary>
        ///     Registers action for the "OnAddresChanged"-Event.
        /// </summary>
        /// <param name="oOnAddressChanged">Action for the "OnAddresChanged"-Event.</param>
        public void RegisterOnAddressChanged(OnAddresChangedAction oOnAddressChanged)
        {
            m_listOnAddressChanged.Add(oOnAddressChanged);
        }

        /// <summary>
        /// Fires when the address (Source) changes: sets the apps caption and runs the registered actions.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // OnPropertyChanged fires for every dependency property, so everything except Source
            // is ignored here after the base call.
            if (e.Property != SourceProperty)
                return;

            // Source holds Uri values; the as-casts turn a null or non-Uri value into a null
            // string.
            string oldValue = (e.OldValue as Uri)?.ToString();
            string newValue = (e.NewValue as Uri)?.ToString();
            if (null != oldValue && oldValue != newValue)
            {
                SetAppsCaption(newValue);
            }

            // Actions run in registration order on every Source change, including the first one
            // and one whose value is unchanged.
            foreach (var oOnAddressChangedAction in m_listOnAddressChanged)
            {
                oOnAddressChangedAction.Invoke(oldValue, ref newValue);
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Create CoreWebView2 Control Event Handler.
        /// </summary>
        private void EplWebView2WebControl_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // CoreWebView2 exists only after core initialization, so core-level handlers can be
            // attached no earlier than this event.
            CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
            CoreWebView2.DownloadStarting += CoreWebView2_DownloadStarting;
            CoreWebView2.BasicAuthenticationRequested += CoreWebView2_BasicAuthenticationRequested;
            CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;

            // Page script reaches these objects under the names given here, through WebView2's
            // chrome.webview.hostObjects.
            CoreWebView2.AddHostObjectToScript("actionExecutor", new ActionExecutor());
            CoreWebView2.AddHostObjectToScript("eplWebControlInfo", new EplWebControlInfo());
            CoreWebView2.Settings.AreDefaultContextMenusEnabled = true; // enables context menu

            // Set global in EplWebView2WpfWebControl to be accessible from SDK API in .net
            Wv2.WebControl = this;
        }

        private void CoreWebView2_BasicAuthenticationRequested(object sender, CoreWebView2BasicAuthenticationRequestedEventArgs e)
        {
            // Defaults to false, so proxy credentials are filled in automatically unless the user
            // setting exists and is true.
            bool bShowDialog = false;
            Quadato.DorvaLix.Base.Settings oSettings = new Quadato.DorvaLix.Base.Settings();

            if (oSettings.ExistSetting("USER.Quadato@ObsaDex@WPF.WebControl.ShowAuthDialog"))
            {
                bShowDialog = oSettings.GetBoolSetting("USER.Quadato@ObsaDex@WPF.WebControl.ShowAuthDialog", 0);
            }

            EProxyInfo oProxyInfo = EProxyService.getProxySettings();

            // When any condition fails, the response is left as received and the challenge is not
            // answered from the proxy settings.
            if (bShowDialog == false && oProxyInfo.Active == true && IsProxyChallenge(oProxyInfo, e.Uri))
            {
                String domain_name = string.IsNullOrEmpty(oProxyInfo.Domain) ? oProxyInfo.User : oProxyInfo.Domain + "\\" + oProxyInfo.User;

                e.Response.UserName = domain_name;
                e.Response.Password = oProxyInfo.Password;
            }
        }

        // With an explicit proxy host the challenge must come from that host; for a PAC script or
        // the system proxy the proxy host is not known here.
        public static bool IsProxyChallenge(EProxyInfo proxyInfo, string uri)
        {
            // A PAC script address, or no explicit proxy address, means the proxy host cannot be
            // compared, so every challenge counts as a proxy challenge.
            if (!string.IsNullOrWhiteSpace(proxyInfo.ProxyScriptAddress) || string.IsNullOrWhiteSpace(proxyInfo.ProxyAddress))
            {
                return true;
            }
            var address = proxyInfo.ProxyAddress.Contains("://") ? proxyInfo.ProxyAddress : "http://" + proxyInfo.ProxyAddress;
            return Uri.TryCreate(uri, UriKind.Absolute, out var target)
                && Uri.TryCreate(address, UriKind.Absolute, out var proxy)
                && string.Equals(target.Host, proxy.Host, StringComparison.OrdinalIgnoreCase);
        }

        private void CoreWebView2_DownloadStarting(object sender, CoreWebView2DownloadStartingEventArgs e)
        {
            // The user's Downloads folder becomes the dialog's starting directory.
            string downloadsDirPath = KnownFolders.GetPath(KnownFolder.Downloads);

            // Get the filename part from the path
            string fileName = Path.GetFileName(e.ResultFilePath);
            string extension = System.IO.Path.GetExtension(fileName);
            // ".pdf" yields "PDF Files (*.pdf)|*.pdf"; a name without an extension yields the
            // all-files filter.
            string typeName = string.IsNullOrEmpty(extension) ? "All Files (*.*)|*.*" : extension.ToUpper().Remove(0, 1) + " Files (*" + extension + ")|*" + extension;

            System.Windows.Forms.SaveFileDialog oSaveFileDialog = new System.Windows.Forms.SaveFileDialog
            {
                FileName = fileName,
                Filter = typeName,
                InitialDirectory = downloadsDirPath,
                RestoreDirectory = true,
                CheckFileExists = false,
                CheckPathExists = true,
                OverwritePrompt = true
            };

            try
            {
                // The dialog blocks until closed. OK redirects the download to the chosen path,
                // and any other result cancels it. Handled = true suppresses WebView2's own
                // download UI in both cases.
                if (oSaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Do not save the file in the temp web2view2 directory, save it in the selected location if another is selected
                    e.ResultFilePath = oSaveFileDialog.FileName;
                }
                else
                {
                    e.Cancel = true;
                }
                e.Handled = true;
            }
            catch (Exception oException) { }
        }

        private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // A request carrying a position or size is treated as a real popup and left to
            // WebView2's default handling. All other requests are taken over here.
            bool isPopupExplicitlyRequested = e.WindowFeatures.HasPosition || e.WindowFeatures.HasSize;

            if (!isPopupExplicitlyRequested)
            {
                e.Handled = true;
                Uri targetUri;
                // Only http, https and mailto addresses go to the shell's default handler. Any
                // other scheme, such as file:, opens nothing because the request is already marked
                // handled.
                if (Uri.TryCreate(e.Uri, UriKind.Absolute, out targetUri)
                    && (targetUri.Scheme == Uri.UriSchemeHttp || targetUri.Scheme == Uri.UriSchemeHttps || targetUri.Scheme == Uri.UriSchemeMailto))
                {
                    Process.Start(new ProcessStartInfo(e.Uri) { UseShellExecute = true });
                }
            }
        }

        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!e.IsSuccess)
            {
                // Source is read from the core and is used both for the early exits and in the
                // error text.
                string url = CoreWebView2.Source;
                if (url.StartsWith("data:text/html")) // prevents System.Collections.Generic.KeyNotFoundException and & System.ArgumentException in WebView2Loader.dll
                {
                    return;
                }

                // Authentication failures are not treated as page errors, so the current content
                // stays as it is.
                if (e.WebErrorStatus == CoreWebView2WebErrorStatus.ValidAuthenticationCredentialsRequired
                    || e.WebErrorStatus == CoreWebView2WebErrorStatus.ValidProxyAuthenticationRequired)
                {
                    // Authentication is required, no error page is shown.
                    return;
                }

                string ErrMessage = "A WebException occured, \r\n while trying to open page:  " + url + " \r\n\r\n Message Status: " + e.WebErrorStatus.ToString() + " \r\n\r\n";
                // The error page replaces the failed content in this control through
                // NavigateToString rather than opening a separate page.
                string HTML = WebErrHtml(ErrMessage, url);
                NavigateToString(HTML);
            }
        }


        /// <summary>
        /// Set Spell Check of WebView2Control.
        /// </summary>
        private void DisableSpellChecking()
        {
        }


        #region Events

        /// <summary>
        /// If E+P exits, we have to shutdown our WebView2 framework.
        /// </summary>
        /// <param name="pIEventParameter">The EventParameter of Event "onAfModuleManagerExit.String."</param>
        private void onQuadatoExitEventHandler(IEventParameter pIEventParameter)
        {
            // The handler is detached before shutdown, so it runs at most once for its
            // subscription.
            ReleaseQuadatoExitEventHandler();
            try
            {
                EplWebView2Initializer.Shutdown();
            }
            catch (Exception oException)
            { }
        }

        /// <summary>
        /// Release the Eventhandler "onAfModuleManagerExit.String."
        /// </summary>
        private void ReleaseQuadatoExitEventHandler()
        {
            try
            {
                if (m_OnQuadatoExitEvent != null)
                {
                    // The null checks keep a detach attempt harmless when there is no event object
                    // or no subscribers.
                    if (m_OnQuadatoExitEvent.QuadatoEvent != null)
                    {
                        m_OnQuadatoExitEvent.QuadatoEvent -= onQuadatoExitEventHandler;
                    }
                }
            }
            catch (Exception oException)
            { }
        }
        #endregion

        public void OnThemeChanged()
        {
            // IsInitialized here is the inherited WPF element flag, not Wv2.IsInitialized; before
            // that point no reload is attempted.
            if (IsInitialized) Reload();
        }

        /// <summary>
        /// Set the caption of the WebView2Control - e.g. Navigator
        /// </summary>
        private void SetAppsCaption(string location)
        {
            // The caption is broadcast as the framework event "setAppsCaption" with the address as
            // its string parameter.
            Quadato.DorvaLix.ApplicationFramework.EventManager oEventManager = new Quadato.DorvaLix.ApplicationFramework.EventManager();
            EventParameterString oEventParameterString = new EventParameterString();
            oEventParameterString.String = location;
            oEventManager.Send("setAppsCaption", oEventParameterString);
        }

        /// <summary>
        /// Create our Error Page in HTML.
        /// </summary>
        private string WebErrHtml(string errMessage, string serviceUrl)
        {
            // The origin caption resource appears in the heading, the service line and the first
            // hint. The message and URL are inserted into the markup unchanged.
            return $@"
                        <html>
                            <head>
                            </head>
                            <body style='background-color: #fff;'>
                                <div style='margin:auto; padding: 10px;'>
                                    <h1 style='text-align: center;'>Connection to the {WebControlHelper.Resources.OriginCaption} service is not possible</h1>
                                    <p style='text-align: center;'>{WebControlHelper.Resources.OriginCaption}-Service: {serviceUrl}</p>
                                    <br>
                                    <p style='text-align: center;'>{errMessage}</p>
                                    <br>
                                    <br>
                                    <h3 style='text-align: center;'>Possible causes</h3>
                                    <ul>
                                        <li>
                                           Check your proxy and firewall settings. You can find a list of all {WebControlHelper.Resources.OriginCaption} URLs under
                                            <a href='https://www.vendor.example/de/support/cloud.html' target='_blank'>Support</a>
                                        </li>
                                        <li>The service is currently unavailable or takes too long to send a reply. Please try again at a later time.</li>
                                    </ul>
                                </div>
                            </body>
                        </html>
                    ";
        }
    }
}
