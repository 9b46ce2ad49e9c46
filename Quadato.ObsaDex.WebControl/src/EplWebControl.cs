/*
 * A WPF Chromium browser control that wires the application's own handlers, script-bound objects
 * and event subscriptions into each instance. Construction registers two script objects and the
 * keyboard, request, download, lifespan and menu handlers; once the control is loaded it applies
 * the application proxy settings and turns off spell checking through the request context on the
 * CEF UI thread. Proxy change events reapply the proxy, and the exit event unsubscribes and shuts
 * CEF down. Load errors are replaced by an inline HTML error page, dark-theme pages get an
 * injected scrollbar script after each frame load, and theme changes reload the page.
 */
using CefSharp;
using CefSharp.Wpf;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.Tools;
using Quadato.ObsaDex.WebControl;
using Quadato.ObsaDex.WPF;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Versioning;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Resources;
using System.Windows.Forms;
using Quadato.Net;
using UserControl = System.Windows.Controls.UserControl;
using FlowDirection = System.Windows.FlowDirection;
using Form = System.Windows.Forms.Form;
using TextBox = System.Windows.Controls.TextBox;
using WebBrowser = System.Windows.Forms.WebBrowser;
using Quadato.DorvaLix.ApplicationFramework;
using Clipboard = System.Windows.Forms.Clipboard;
using Control = System.Windows.Forms.Control;
using DataFormats = System.Windows.Forms.DataFormats;
using EventHandler = Quadato.DorvaLix.ApplicationFramework.EventHandler;
using IDataObject = System.Windows.Forms.IDataObject;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using WKeyEventHandler = System.Windows.Input.KeyEventHandler;
using wmi = System.Windows.Media.Imaging;

namespace Quadato.ObsaDex.WebControl
{
    /// <summary>
    /// Browser for html viewing
    /// Example code:
    /// mWebControl = new EplWebControl();
    /// if (null != mWebControl)
    /// {
    ///    System.Windows.Forms.Integration.ElementHost host = new System.Windows.Forms.Integration.ElementHost();
    ///    host.Dock = DockStyle.Fill;
    ///    host.Child = mWebControl;
    ///    showContainer.Controls.Add((Control)host);
    ///    mWebControl.Address = tbUrl.Text;
    /// }
    /// </summary>
    public partial class EplWebControl : ChromiumWebBrowser, IControlWithOwnTabHandling, IThemeChangeObserver
    {
        #region Variables

        /// <summary>
        /// Both read from the static EplWebControlInitializer, so every control shares one log path
        /// and one set of binding options.
        /// </summary>
        public string CefLogFile => EplWebControlInitializer.LogFilePath;

        public BindingOptions BindingOptions => EplWebControlInitializer.BindingOptions;

        /// <summary>
        /// Static: created and subscribed only by the first constructed control, so the exit
        /// handler runs on that instance even when other controls exist.
        /// </summary>
        private static EventHandler m_OnQuadatoExitEvent = null;
        /// <summary>
        /// Per instance; released on Unloaded and in the exit handler.
        /// </summary>
        private EventHandler m_OnProxySettingsChangedEvent;

        /// <summary>
        /// newValue is passed by ref so each registered action may rewrite the address seen by
        /// later actions and by the base handler.
        /// </summary>
        public delegate void OnAddresChangedAction(string oldValue, ref string newValue);
        /// <summary>
        /// Static, so one initializer object is shared by all controls.
        /// </summary>
        static EplWebControlInitializer m_oEplWebControlInitializer = new EplWebControlInitializer();
        /// <summary>
        /// Actions run in registration order on every address change.
        /// </summary>
        List<OnAddresChangedAction> m_listOnAddressChanged = new List<OnAddresChangedAction>();

        /// <summary>
        /// The main task factory on the Quadato UI thread.
        /// </summary>
        public static TaskFactory EplUIThreadTaskFactory =>
            Cef.UIThreadTaskFactory;

        /// <summary>
        /// Current request context for the control
        /// </summary>
        public static IRequestContext EplRequestContext { get; set; }

        /// <summary>
        /// Connection error message for showing from OnLoadError
        /// </summary>
        private string m_connErrMsg;
        /// <summary>
        /// Hint appended to connection error text; CheckConnection sets it only for timeouts or
        /// failed name resolution and does not reset it afterwards.
        /// </summary>
        private string m_connTimeout = "";
        /// <summary>
        /// Caches the dark scrollbar script after its first successful read from the embedded
        /// resource.
        /// </summary>
        private string m_strScrollBarDarkStyleJS;

        #endregion

        #region Properties


        /// <summary>
        /// List of OnAddresChangedActions that get called after the AddressChanged WPF event
        /// </summary>
        public void RegisterOnAddressChanged(OnAddresChangedAction oOnAddressChanged)
        {
            // Duplicates are not filtered, so registering the same action twice runs it twice.
            m_listOnAddressChanged.Add(oOnAddressChanged);
        }
        #endregion

        #region Life Cycle
        private EplWebFindBar m_FindBar;

        public EplWebControl()
        {

            // Legacy binding makes the objects registered below available to pages without an
            // explicit bind call from script.
            JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            if (null == m_OnQuadatoExitEvent)
            {
                m_OnQuadatoExitEvent = new EventHandler();
                m_OnQuadatoExitEvent.SetEvent("onAfModuleManagerExit.String.");
                m_OnQuadatoExitEvent.QuadatoEvent += onQuadatoExitEventHandler;
            }

            // Each control subscribes on its own, so every open instance reapplies the proxy when
            // the application reports a change.
            m_OnProxySettingsChangedEvent = new EplApi.ApplicationFramework.EventHandler();
            m_OnProxySettingsChangedEvent.SetEvent("ProxySettingsChanged");
            m_OnProxySettingsChangedEvent.QuadatoEvent += onProxySettingsChangedEventHandler;


            var bindingOptions = EplWebControlInitializer.BindingOptions; //Default binding options.
            //javascript binding
            CefSharpSettings.WcfEnabled = true;

            // isAsync false binds these objects synchronously, which in CefSharp relies on WCF,
            // hence WcfEnabled is switched on first.
            JavascriptObjectRepository.Register("actionExecutor", new ActionExecutor(), false, EplWebControlInitializer.BindingOptions);
            JavascriptObjectRepository.Register("eplWebControlInfo", new EplWebControlInfo(), false, EplWebControlInitializer.BindingOptions);
            MenuHandler = new WebControlContextMenuHandler();

            var isFindControl = false;
            try
            {
                // The call stack text shows whether the tab dialog bar's CreateControl is building
                // this control; only then does the keyboard handler receive true.
                var sStack = new StackTrace().ToString();
                if (sStack.Contains("WPFMVCTabDialogBar.CreateControl"))
               {
                    isFindControl = true;
               }
            }
            catch (Exception e)
            {
                // If reading the stack fails, the error is reported and the keyboard handler
                // receives false.
                WebControlHelper.FixMessage(string.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, e.Message),
                    EplApi.Base.MessageLevel.mlError);
            }
            KeyboardHandler = new WebControlKeyboardHandler(isFindControl);
            RequestHandler = new WebControlRequestHandler();
            DownloadHandler = new WebControlDownloadHandler();
            LifeSpanHandler = new WebControlLifeSpanHandler();
            // Proxy and spell-check preferences wait for Loaded because SetProxy returns early
            // while IsLoaded is false, and both need the browser host's request context.
            Loaded += (sender, e) =>
            {
                UpdateProxySettings();
                DisableSpellChecking();
            };
            LoadError += OnLoadError;
            // Unloading drops only the proxy subscription; a control loaded again does not
            // resubscribe, since subscribing happens in the constructor.
            Unloaded += OnUnloaded;
            IsBrowserInitializedChanged += EplWebControl_OnIsBrowserInitializedChanged;
            FrameLoadEnd += EplWebControl_FrameLoadEnd;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ReleaseProxySettingsChangedEventHandler();
        }

        /// <summary>
        /// Error message with html styling
        /// </summary>
        public virtual void OnLoadError(object sender, LoadErrorEventArgs e)
        {
            // Don't display an error for downloaded files where the user aborted the download.
            if (e.ErrorCode == CefErrorCode.Aborted)
            {
                return;
            }

            // The error page below is loaded with LoadHtml as inline data:text/html, so skipping
            // such URLs keeps a failing inline page from spawning yet another error page.
            if (e.FailedUrl.StartsWith("data:text/html"))
            {
                return;
            }

            var sLogWebControlFormat = "An WebException occured: {0} \r\n, while trying to open page:  {1} \r\n\r\n Message Status: {2} \r\n\r\n";

            // The text is kept in m_connErrMsg and rendered into the error page; ErrorCode is
            // formatted by its enum name, for example NameNotResolved.
            m_connErrMsg = string.Format(sLogWebControlFormat, e.ErrorText, e.FailedUrl, e.ErrorCode);

            var sLoadError = WebErrHtml(m_connErrMsg, e.FailedUrl);

            // Only the failed frame's content is replaced; false passes the HTML without base64
            // encoding.
            e.Frame.LoadHtml(sLoadError, false);
        }

        ~EplWebControl()
        {

        }

        private void SetProxy(string sProxy, string sPacFile, bool bUseSystemProxy)
        {
            // With no loaded control there is nothing to apply the preference to; the Loaded
            // handler runs the update again later.
            if (!IsLoaded) return;

            /*
            Proxy
            auto_detect
            pac_script
            direct
            fixed_servers
            system

            No_Credentials = 0
            Fixed_Servers = 1
            Auto_Detect = 2
            System = 3
            Direct = 4
            Auto_Script = 5
            */

            var oDict = new Dictionary<string, object>();

            // Precedence is PAC script, then fixed server, then system or direct. Example: no PAC
            // file and sProxy 'proxy:3128' gives mode fixed_servers with server proxy:3128; both
            // empty with bUseSystemProxy false gives mode direct.
            if (!string.IsNullOrEmpty(sPacFile))
            {
                oDict.Add("mode", "pac_script");
                oDict.Add("pac_url", sPacFile);
            }
            else
            if (!string.IsNullOrEmpty(sProxy))
            {
                oDict.Add("mode", "fixed_servers");
                oDict.Add("server", sProxy);
            }
            else
            {
                if (bUseSystemProxy)
                    oDict.Add("mode", "system");
                else
                    oDict.Add("mode", "direct"); // "No Proxy"
            }

            // Request context preferences must be set on the CEF UI thread, so the work is posted
            // there and runs after this method returns.
            EplUIThreadTaskFactory.StartNew(() =>
            {
                var bSetPreference = false;
                var sErrorMessage = "";

                // The static EplRequestContext is overwritten with this control's context, so it
                // holds whichever control set a preference last.
                EplRequestContext = GetBrowser()?.GetHost()?.RequestContext;
                if (EplRequestContext != null) {
                    bSetPreference = EplRequestContext.SetPreference("proxy", oDict, out sErrorMessage);
                } else {
                    sErrorMessage = "Failed to get request context to set proxy.";
                }

                // A missing context or a refused preference is reported together with the error
                // text CEF returned.
                if (!bSetPreference) {
                    WebControlHelper.FixMessage(string.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, sErrorMessage), EplApi.Base.MessageLevel.mlError);
                }
            });
        }

        private void UpdateProxySettings()
        {
            var oProxyInfo = EProxyService.getProxySettings();

            var sProxy = "";
            var sProxyScriptAddress = "";

            // An inactive proxy leaves both strings empty and passes false for system proxy, so
            // SetProxy chooses direct mode.
            if (oProxyInfo.Active)
            {
                if (!string.IsNullOrWhiteSpace(oProxyInfo.ProxyScriptAddress))
                {
                    sProxyScriptAddress = oProxyInfo.ProxyScriptAddress;
                }
                else if (!string.IsNullOrWhiteSpace(oProxyInfo.ProxyAddress))
                {
                    // Example: address 'proxy' with port 3128 becomes 'proxy:3128'. A script
                    // address takes precedence and leaves this empty.
                    sProxy = oProxyInfo.ProxyAddress + ":" + oProxyInfo.ProxyPort.ToString();
                }
            }
            // Active settings with neither a script nor an address fall back to system or direct
            // mode according to UseSystemProxy.
            SetProxy(sProxy, sProxyScriptAddress, oProxyInfo.Active && oProxyInfo.UseSystemProxy);
        }

        /// <summary>
        /// Fires when the Address property changes.
        /// </summary>
        protected override void OnAddressChanged(string oldValue, string newValue)
        {
            // The caption is skipped for the first address, when oldValue is null, and when the
            // address is unchanged; it uses the value before the registered actions can rewrite
            // it.
            if (null != oldValue && oldValue != newValue)
            {
                SetAppsCaption(newValue);
            }

            foreach (var oOnAddressChangedAction in m_listOnAddressChanged)
            {
                oOnAddressChangedAction.Invoke(oldValue, ref newValue);
            }

            // The base handler receives the address as possibly rewritten by the registered
            // actions.
            base.OnAddressChanged(oldValue, newValue);
        }
        #endregion

        #region Event Handler

        private void onQuadatoExitEventHandler(IEventParameter iEventParameter)
        {
            // Both subscriptions are dropped before shutdown; the proxy subscription released here
            // is only this instance's, other controls keep theirs.
            ReleaseQuadatoExitEventHandler();
            ReleaseProxySettingsChangedEventHandler();
            try
            {
                EplWebControlInitializer.Shutdown();
            }
            catch (Exception)
            {
                //Nothing to do. This may fail, but at least we tried..
            }
        }

        private void onProxySettingsChangedEventHandler(IEventParameter iEventParameter)
        {
            UpdateProxySettings();
        }

        /// <summary>
        /// Release the event handler from Quadato exit event
        /// </summary>
        private void ReleaseQuadatoExitEventHandler()
        {
            try
            {
                // Unsubscribes only when the event object exists and its QuadatoEvent is non-null;
                // any exception is swallowed so exit cleanup continues.
                if (null != m_OnQuadatoExitEvent?.QuadatoEvent)
                {
                    m_OnQuadatoExitEvent.QuadatoEvent -= onQuadatoExitEventHandler;
                }
            }
            catch (Exception)
            {
                //Nothing to do. This may fail, but at least we tried..
            }
        }

        private void ReleaseProxySettingsChangedEventHandler()
        {
            try
            {
                if (null != m_OnProxySettingsChangedEvent?.QuadatoEvent)
                {
                    m_OnProxySettingsChangedEvent.QuadatoEvent -= onProxySettingsChangedEventHandler;
                }
            }
            catch (Exception)
            {
                //Nothing to do. This may fail, but at least we tried..
            }
        }

        /// <summary>
        /// Disables spell checking in the web control
        /// </summary>
        private void DisableSpellChecking()
        {
            // Posted to the CEF UI thread like the proxy preference, reports failures the same way
            // and also overwrites the shared EplRequestContext.
            EplUIThreadTaskFactory.StartNew(() =>
            {
                var bSetPreference = false;
                var sErrorMessage = "";

                EplRequestContext = GetBrowser()?.GetHost()?.RequestContext;
                if (EplRequestContext != null) {
                    bSetPreference = EplRequestContext.SetPreference("browser.enable_spellchecking", false, out sErrorMessage);
                } else {
                    sErrorMessage = "Failed to get request context to disable spell checking.";
                }

                if (!bSetPreference) {
                    WebControlHelper.FixMessage(string.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, sErrorMessage), EplApi.Base.MessageLevel.mlError);
                }
            });
        }
        #endregion

        #region OnMouseWheel, FindBar

        /// <summary>
        /// Fires when the MouseWheel event occurs.
        /// </summary>
        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            // Ctrl plus wheel zooms instead of scrolling: a positive delta zooms in, a negative
            // one zooms out, and a zero delta does nothing and is not passed to the base.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (e.Delta > 0)
                {
                    ZoomInCommand.Execute(null);
                }
                else if (e.Delta < 0)
                {
                    ZoomOutCommand.Execute(null);
                }
            }
            else
            {
                base.OnMouseWheel(e);
            }
        }


        public EplWebFindBar FindBar
        {
            get { return m_FindBar; }
            set
            {
                m_FindBar = value;
                // Assigning a find bar hides it at once; ShowFindControl makes it visible on
                // demand.
                if (null != m_FindBar)
                {
                    m_FindBar.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        public void ShowFindControl()
        {
            try
            {
                // The bar is shown through the main thread's dispatcher; if there is none, nothing
                // happens.
                var oMainThreadDispatcher = EMainThreadDispatcher.GetMainThreadDispatcher();
                oMainThreadDispatcher?.Invoke(delegate {
                    m_FindBar?.Show(this);
                });
            }
            catch (Exception exception)
            {
                WebControlHelper.FixMessage(string.Format(WebControlHelper.Resources.InternalWebControlError, GetType().Name, exception.Message),
                    EplApi.Base.MessageLevel.mlError);
            }
        }

        #endregion

        /// <summary>
        /// Injects the dark scrollbar style into the page when the application uses the dark theme.
        /// </summary>
        private void EplWebControl_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            try
            {
                // Runs after every frame load, subframes included, but injects only when the
                // application is dark and the main frame can run script.
                if (ThemeChangeProvider.isApplicationInDarkTheme())
                {
                    if (!CanExecuteJavascriptInMainFrame)
                    {
                        return;
                    }
                    // Read from the embedded resource once and cached; if reading throws, the
                    // catch below swallows it and the next load tries again.
                    if (string.IsNullOrEmpty(m_strScrollBarDarkStyleJS))
                    {
                        var resourceName = "Quadato.ObsaDex.WebControl.ScrollBarDarkStyle.js";
                        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            m_strScrollBarDarkStyleJS = reader.ReadToEnd();
                        }
                    }
                    // The script is sent without waiting for it to finish.
                    ExecuteScriptAsync(m_strScrollBarDarkStyleJS);
                }

            }
            catch (Exception)
            {

            }
        }

        private void EplWebControl_OnIsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;
            // Registration follows the browser's lifetime: false to true registers for theme
            // changes, true to false unregisters.
            if (!oldValue && newValue) //browser initialized
            {
                ThemeChangeProvider.Register(this);
            }
            else if (oldValue && !newValue) // browser shutdown
            {
                ThemeChangeProvider.Unregister(this);
            }
        }

        public void OnThemeChanged()
        {
            // Reloading raises FrameLoadEnd again, which injects the dark scrollbar script when
            // the new theme is dark.
            if (IsBrowserInitialized)
            {
                Reload();
            }
        }

        private bool CheckConnection(string URL)
        {
            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(URL);
                // Five-second timeout, sending the current user's default network credentials.
                webRequest.Timeout = 5000;
                webRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                var response = (HttpWebResponse)webRequest.GetResponse();

                // Only status 200 counts as reachable; other returned statuses are recorded in
                // m_connErrMsg. Statuses that HttpWebRequest raises as a WebException land in the
                // catch below instead.
                if (response.StatusCode == HttpStatusCode.OK)
                    return true;

                m_connErrMsg = $"Something went wrong: {response.StatusCode}";
                return false;
            }
            catch (System.Net.WebException e)
            {
                // Timeouts and failed name resolution add a hint about the connection or proxy to
                // the message.
                if (e.Status == System.Net.WebExceptionStatus.Timeout || 
                    e.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
                    m_connTimeout = "Please ensure that your internet connection or your Proxy is correctly set";
                m_connErrMsg = $"An WebException occured: {e.Message}, Message Status: {e.Status} \r\n {m_connTimeout}";
                return false;
            }
            catch (Exception e)
            {
                m_connErrMsg = "An Exception occured: " + e.Message;
                return false;
                
            }
        }


	/// <summary>
	/// The failed URL and error text are HTML-encoded so they show as text rather than markup; the
	/// message part is joined with + between two interpolated strings.
	/// </summary>
	private string WebErrHtml(string errMessage, string serviceUrl) => $@"
                        <html>
                            <head>
                            </head>
                            <body style='background-color: #fff;'>
                                <div style='margin:auto; padding: 10px;'>
                                    <h1 style='text-align: center;'>Connection to the {WebControlHelper.Resources.OriginCaption} service is not possible</h1>
                                    <p style='text-align: center;'>{WebControlHelper.Resources.OriginCaption}-Service: {WebUtility.HtmlEncode(serviceUrl)}</p>
                                    <br>
                                    <p style='text-align: center;'>" + WebUtility.HtmlEncode(errMessage) + $@"</p>
                                    <br>
                                    <br>
                                    <h3 style='text-align: center;'>Possible causes</h3>
                                    <ul>
                                        <li>
                                           Check your proxy and firewall settings. You can find a list of all {WebControlHelper.Resources.OriginCaption} URLs under
                                            <a href='https://support.example/cloud.html' target='_blank'>Support</a>
                                        </li>
                                        <li>The service is currently unavailable or takes too long to send a reply. Please try again at a later time.</li>
                                    </ul>
                                </div>
                            </body>
                        </html>
                    ";
    }
}
