/*
 * Hosts a web browser inside a dockable bar and ties what it shows to a named slot whose state is
 * kept by ECloudAppService. The Context setter runs first: it reads the slot name, restores the
 * slot's saved data and picks the first page. When the browser's core is ready, an "appservice"
 * object is exposed to page script and the app assemblies are loaded. A script change to that
 * object stores slot data and sets a flag, and the next idle event then loads the app. Captions
 * follow navigation through a host-to-caption map. close persists the slot and releases the loaded
 * assemblies.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WebView2WebControl;
using Quadato.ObsaDex.WebView2WebControl.Handlers;
using Quadato.ObsaDex.WebView2WebControl.Helper;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Quadato.ObsaDex.WPF;
using Quadato.ObsaDex.WPF.Interfaces;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using EventHandler = Quadato.DorvaLix.ApplicationFramework.EventHandler;

namespace Quadato.IxmeZo.ECloudSolutionsView
{
    public delegate void ChangedEventHandler(object sender, EventArgs e);

    public partial class ECloudSolutionsViewBar : UserControl, IDialogBar, IDialogClose, ICallingContext
    {
        /// <summary>
        /// Parsed from the last character of the slot name in the Context setter, so only a single
        /// digit 0–9 is kept; it feeds UniqueBarID.
        /// </summary>
        private int m_nSlotNumber;
        /// <summary>
        /// Holds a settings key, not a URL; the start address is read from the settings store under
        /// this key.
        /// </summary>
        private string m_sStartUrl = "STATION.QuariLio.CloudSolutionsViewer.StartUrl";
        /// <summary>
        /// Also a settings key; its value is only used to fill in the warning shown when no app
        /// list is available.
        /// </summary>
        private string m_sServiceUrl = "STATION.QuariLio.CloudSolutionsViewer.ServiceUrl";
        private string m_sSlotName = "";
        /// <summary>
        /// Shared by all bars; it is the caption used when no app name applies, and the value the
        /// reset event restores.
        /// </summary>
        private static string sOriginCaption = WebControlHelper.Resources.OriginCaption;
        private AppService m_appService = new AppService();
        private EventHandler m_eventHandlerResetCaption;
        private EventHandler m_eventHandlerSetCaption;
        private EventHandler m_eventHandlerIdle;
        private EventHandler m_eventHandlerUnloadAddin;
        /// <summary>
        /// Set by AppInfoChanged and consumed by OnIdle, so a script-side change turns into one
        /// load on the next idle event.
        /// </summary>
        private bool m_bLoadPage = false;
        /// <summary>
        /// Once true, loadDialogBar stops recomputing the caption from the app list.
        /// </summary>
        private bool m_bAppLoaded = false;
        /// <summary>
        /// Apps whose assembly loaded successfully; close releases each of them against the browser
        /// and then empties the list.
        /// </summary>
        private List<ECloudAppInfo> m_oLoadedApps = new List<ECloudAppInfo>();
        private string m_sSavedAddress = "";
        /// <summary>
        /// Maps a host to the caption last shown for it, so that coming back to that host restores
        /// its caption after navigation.
        /// </summary>
        private Dictionary<string, string> m_hostToCaption = new Dictionary<string, string>();
        private string caption = sOriginCaption;


        public ECloudSolutionsViewBar()
        {
            InitializeComponent();

            // Each of the four handlers subscribes to one named application event and routes it to
            // a method of this bar.
            m_eventHandlerIdle = new EventHandler();
            m_eventHandlerIdle.SetEvent("onIdle.Bool.App");
            m_eventHandlerIdle.EplanNameEvent += OnIdle;

            m_eventHandlerUnloadAddin = new EventHandler();
            m_eventHandlerUnloadAddin.SetEvent("onAddin.Unload");
            m_eventHandlerUnloadAddin.EplanNameEvent += OnUnloadAddin;

            m_eventHandlerResetCaption = new EventHandler();
            m_eventHandlerResetCaption.SetEvent("resetOriginalCaption");
            m_eventHandlerResetCaption.EplanNameEvent += OnResetOriginalCaption;

            m_eventHandlerSetCaption = new EventHandler();
            m_eventHandlerSetCaption.SetEvent("setAppsCaption");
            m_eventHandlerSetCaption.EplanNameEvent += OnSetAppsCaption;

            // The same AppService instance is exposed to page script in the initialization
            // handler, so script writes to it end up here.
            m_appService.Changed += AppInfoChanged;

            WebBrowser.CoreWebView2InitializationCompleted += WebBrowser_CoreWebView2InitializationCompleted;
            WebBrowser.NavigationCompleted += WebBrowser_OnNavigationCompleted;
        }

        /// <summary>
        /// Runs once the WebView2 core exists; AddHostObjectToScript needs CoreWebView2, which is
        /// not available before this point.
        /// </summary>
        void WebBrowser_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            new EDPCloudRequestHandler(WebBrowser);
            WebBrowser.CoreWebView2.AddHostObjectToScript("appservice", m_appService);
            LoadAppServices();
        }

        void WebBrowser_OnNavigationCompleted(object o, CoreWebView2NavigationCompletedEventArgs e)
        {
            Uri oSrc = WebBrowser.Source;
            if (oSrc != null)
            {
                if (oSrc.ToString().StartsWith("https://apps"))
                {
                    return;
                }

                if (m_hostToCaption.ContainsKey(oSrc.Host))
                {
                    // The prefix test stops the caption from being reset, and redrawn, when it
                    // already starts with the stored caption for this host.
                    if (!caption.StartsWith(m_hostToCaption[oSrc.Host]))
                    {
                        caption = m_hostToCaption[oSrc.Host];
                        ShowCaption();
                    }
                }
            }
        }

        void OnSetAppsCaption(Quadato.DorvaLix.ApplicationFramework.IEventParameter pIEventParameter, string strNameOfEvent)
        {
            var oEvent = new Quadato.DorvaLix.ApplicationFramework.EventParameterString(pIEventParameter);
            if (oEvent.String.StartsWith("https://apps"))
            {
                return;
            }

            // Among several open bars, only the one under the mouse pointer takes the caption for
            // its slot.
            if (this.IsMouseOver)
            {
                caption = ECloudAppService.GetCaption(m_sSlotName);
                ShowCaption();
            }
        }

        void OnResetOriginalCaption(Quadato.DorvaLix.ApplicationFramework.IEventParameter pIEventParameter, string strNameOfEvent)
        {
            if (WebBrowser.Source != (Uri)null && WebBrowser.Source.ToString().StartsWith("https://apps"))
            {
                caption = sOriginCaption;
                ShowCaption();
            }
        }

        private void LoadAppServices()
        {
            // GetAppsFromService checks this flag, so setting it around the call keeps it from
            // posting the no-service warning during startup. It is cleared again right after.
            ECloudAppService.NotLogInternetConnectionError = true;

            var serviceApps = GetAppsFromService();

            ECloudAppService.NotLogInternetConnectionError = false;

            if (serviceApps == null)
            {
                return;
            }

            // Loads each module only once: if two apps name the same module, only the first one
            // that loads is kept. A failed load leaves the module out of the set, so a later app
            // with that module is still tried.
            HashSet<string> setOfApps = new HashSet<string>();

            foreach (var app in serviceApps)
            {
                if (!string.IsNullOrEmpty(app.module)
                   && !setOfApps.Contains(app.module))
                {
                    if (ECloudAppService.LoadAssembly(app, WebBrowser))
                    {
                        m_oLoadedApps.Add(app);
                        setOfApps.Add(app.module);
                    }
                }
            }
        }

        /// <summary>
        /// The sender is cast directly to AppService. The slot stores the new data at once, but the
        /// page itself is only loaded later, by OnIdle.
        /// </summary>
        void AppInfoChanged(object sender, EventArgs e)
        {
            AppService appService = (AppService)sender;
            if (appService != null)
            {
                ECloudAppService.SetSlotData(appService, m_sSlotName);
                m_bLoadPage = true;
            }
        }

        void OnIdle(Quadato.DorvaLix.ApplicationFramework.IEventParameter iEventParameter, string strNameOfEvent)
        {
            if (m_bLoadPage)
            {
                // The flag is cleared before the check, so one change leads to exactly one load
                // attempt or one undo.
                m_bLoadPage = false;

                if (ECloudAppService.CanLoadApp(m_sSlotName))
                {
                    LoadApp();
                }
                else
                {
                    // When the app cannot be loaded, the slot data written by AppInfoChanged is
                    // rolled back.
                    ECloudAppService.UndoSlotData(m_sSlotName);
                }
            }
        }

        /// <summary>
        /// Slot settings are cleared only when the unloaded add-in's name contains
        /// "ECloudSolutionsView".
        /// </summary>
        void OnUnloadAddin(Quadato.DorvaLix.ApplicationFramework.IEventParameter iEventParameter, string strNameOfEvent)
        {
            Quadato.DorvaLix.ApplicationFramework.EventParameterString oParameterString = 
                new Quadato.DorvaLix.ApplicationFramework.EventParameterString(iEventParameter);
            if (oParameterString.String.Contains("ECloudSolutionsView"))
            {
                ECloudAppService.ClearSettings(m_sSlotName);
            }
        }

        /// <summary>
        /// Any exception, including a malformed address rejected by the Uri constructor, is
        /// reported through an assert and does not propagate.
        /// </summary>
        private void LoadApp()
        {
            try
            {
                MyGrid.Focusable = true;

                string sSource = ECloudAppService.GetAddress(m_sSlotName);
                ECloudAppService.IsWebAddressReachable(sSource);
                WebBrowser.Source = new Uri(sSource);

                caption = ECloudAppService.GetCaption(m_sSlotName);
                // The host is read after Source has been assigned, so the entry is keyed by the
                // host of the new address.
                m_hostToCaption[WebBrowser.Source.Host] = caption;

                ShowCaption();

                m_bAppLoaded = true;

                MyGrid.Focus();
            }
            catch (Exception ex)
            {
                new EplAssert().Assert(false, ex.Message);
            }
        }

        /// <summary>
        /// Returns null when no app list is available; the caller decides how to handle that.
        /// </summary>
        private ECloudAppInfo[] GetAppsFromService()
        {
            ECloudAppInfo[] serviceApps = ECloudAppService.Apps;
            if (serviceApps == null && !ECloudAppService.NotLogInternetConnectionError)
            {
                string sAddress = new Settings().GetStringSetting(m_sServiceUrl, 0);
                string err_text = string.Format(ECloudMessageHelper.GetNoECloudServiceMessage(), sAddress);
                ECloudMessageHelper.FixMessage(err_text, MessageLevel.Warning);
            }

            return serviceApps;
        }

        public bool IsTabsheet
        {
            get
            {
                return false;
            }
        }

        public string Caption
        {
            get
            {
                return caption;
            }
        }

        public int UniqueBarID
        {
            get
            {
                // Example: the slot name "ECloudSolutionsViewBar3" gives slot number 3, so the ID
                // is 663.
                return 660 + m_nSlotNumber;
            }
        }

        /// <summary>
        /// Chooses the address in this order: the context's "Url" parameter, then the slot's stored
        /// address, then the start-URL setting.
        /// </summary>
        public void loadDialogBar()
        {
            GetAppsFromService();

            string url = "";
            string newCaption = null;
            context?.GetParameter("Url", ref url);

            if (string.IsNullOrEmpty(url))
            {
                url = ECloudAppService.GetAddress(m_sSlotName);
            }

            if (string.IsNullOrEmpty(url))
            {
                Settings oSettings = new Settings();
                if (oSettings.ExistSetting(m_sStartUrl))
                {
                    url = oSettings.GetStringSetting(m_sStartUrl, 0);
                }
            }

            if (!m_bAppLoaded)
            {
                // Each app that does not match resets the caption to the original. A matching app
                // sets its own name, unless the original caption already contains that name. With
                // an empty list, the caption stays as it was.
                foreach (var app in ECloudAppService.Apps ?? Array.Empty<ECloudAppInfo>())
                {
                    if (app.url == url)
                    {
                        if (sOriginCaption.Contains(app.name))
                        {
                            caption = sOriginCaption;
                        }
                        else
                        {
                            caption = app.name;
                        }
                        break;
                    }
                    caption = sOriginCaption;
                }
                newCaption = caption;
                ShowCaption();
            }

            // Navigation is skipped when the current address already contains the chosen one,
            // which avoids reloading the same page.
            if (url != null && !WebBrowser.Source.ToString().Contains(url))
            {
                ECloudAppService.IsWebAddressReachable(url);
                WebBrowser.Source = new Uri(url);
            }
            // newCaption is set only when the app-list pass above ran, so an already loaded app
            // keeps its host mapping.
            if (newCaption != null)
            {
                m_hostToCaption[WebBrowser.Source.Host] = newCaption;
            }
        }

        /// <summary>
        /// Rolls back the slot data, points the browser at the start-URL setting and then disposes
        /// it.
        /// </summary>
        public void clearDialogBar()
        {
            if (!string.IsNullOrEmpty(m_sSlotName))
            {
                ECloudAppService.UndoSlotData(m_sSlotName);
            }

            if (WebBrowser != null)
            {
                Settings oSettings = new Settings();
                string start_url = oSettings.GetStringSetting(m_sStartUrl, 0);
                WebBrowser.Source = new Uri(start_url);
                WebBrowser.Dispose();
            }

            ECloudAppService.NotLogInternetConnectionError = false;
        }

        public void saveDialogBar()
        {
            // The saved address is compared in the Context setter with the browser's current
            // address.
            m_sSavedAddress = WebBrowser?.Source.ToString();
        }

        /// <summary>
        /// Slot settings are saved before the assemblies are released. The browser is disposed even
        /// when that step throws, because disposal sits outside the try block.
        /// </summary>
        public void close()
        {
            try
            {
                ECloudAppService.SetSettings(m_sSlotName);
                foreach (var oApp in m_oLoadedApps)
                {
                    ECloudAppService.ReleaseAssemmbly(oApp, WebBrowser);
                }
                m_oLoadedApps.Clear();

                ECloudAppService.NotLogInternetConnectionError = false;
            }
            catch (Exception ex)
            {
                new EplAssert().Assert(false, ex.Message);
            }

            if (WebBrowser != null)
            {
                WebBrowser.Dispose();
            }
        }

        private Context context;
        public object Context
        {
            get
            {
                return context;
            }
            // Cast to Context, so any other object assigned here throws an InvalidCastException.
            set
            {
                context = (Context)value;
                context.GetParameter("DialogName", ref m_sSlotName);

                // The last character of the slot name must be a digit; otherwise Convert.ToInt32
                // throws a FormatException.
                string sNumber = m_sSlotName.Substring(m_sSlotName.Length - 1);
                m_nSlotNumber = System.Convert.ToInt32(sNumber);

                if (WebBrowser == null)
                {
                    return;
                }

                string url = "";
                context.GetParameter("Url", ref url);

                // When the browser still shows the address stored by saveDialogBar, no navigation
                // happens. Only the slot's app id is set again, from the first app whose URL is
                // contained in that address.
                if (!string.IsNullOrEmpty(WebBrowser.Source?.ToString())
                    && !string.IsNullOrEmpty(m_sSavedAddress)
                    && WebBrowser.Source.ToString() == m_sSavedAddress)
                {
                    foreach (var app in ECloudAppService.Apps ?? Array.Empty<ECloudAppInfo>())
                    {
                        if (m_sSavedAddress.Contains(app.url))
                        {
                            ECloudAppService.SetSlotData(new AppService { id = app.id }, m_sSlotName);
                            break;
                        }
                    }
                    return;
                }

                // Without a slot name there is no slot data to use, so only the start-URL setting
                // is tried.
                if (string.IsNullOrEmpty(m_sSlotName))
                {
                    Settings oSettings = new Settings();
                    if (oSettings.ExistSetting(m_sStartUrl))
                    {
                        string sStartUrl = oSettings.GetStringSetting(m_sStartUrl, 0);
                        WebBrowser.Source = new Uri(sStartUrl);
                    }
                }
                else
                {
                    // Restores the slot's persisted data first, so that GetSlotData below can see
                    // a saved app id.
                    ECloudAppService.LoadSlotDataFromSettings(m_sSlotName);

                    if (!string.IsNullOrEmpty(url))
                    {
                        WebBrowser.Source = new Uri(url);

                        foreach (var app in ECloudAppService.Apps ?? Array.Empty<ECloudAppInfo>())
                        {
                            if (app.url == url)
                            {
                                ECloudAppService.SetSlotData(new AppService { id = app.id }, m_sSlotName);
                                break;
                            }
                        }
                    }
                    else
                    {
                        string sStartUrl = "";
                        Settings oSettings = new Settings();
                        if (oSettings.ExistSetting(m_sStartUrl))
                        {
                            sStartUrl = oSettings.GetStringSetting(m_sStartUrl, 0);
                        }

                        // A saved app id leads to a full LoadApp; without one, the browser goes to
                        // the start URL, which may still be the empty string.
                        ECloudSlotData oSlotDate = ECloudAppService.GetSlotData(m_sSlotName);
                        if (oSlotDate != null && !string.IsNullOrEmpty(oSlotDate.Id))
                        {
                            LoadApp();
                        }
                        else
                        {
                            WebBrowser.Source = new Uri(sStartUrl);
                        }
                    }
                }
            }
        }
    }
}
