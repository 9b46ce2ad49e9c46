/*
 * Hosts a WebView2 browser in a dockable bar and decides which page it shows. Some page loads are
 * deferred: the browser's Loaded event and the emergency action's Load event only set
 * m_doLoadStartPage, and the host's idle event then navigates to the start address. loadDialogBar
 * and the Context setter navigate at once through LoadPageInBrowser, which checks that the address
 * is reachable and otherwise shows a warning and a placeholder image. clearDialogBar stores the
 * current address for the next loadDialogBar and then disposes the browser. close and Dispose also
 * release it, and Dispose additionally releases the event handlers and the context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WebControl;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using EventHandler = Quadato.DorvaLix.ApplicationFramework.EventHandler;

namespace Quadato.IxmeZo.EEplanInfoView
{
    public partial class EEplanInfoViewBar : UserControl, IDialog, IDisposable
    {

        #region private members
        /// <summary>
        /// Shared starting caption; loadDialogBar resets the per-instance caption to this value
        /// each time the bar is loaded.
        /// </summary>
        private static string sOriginCaption = "EPLAN Tutorials";
        private EventHandler m_eventHandlerIdle = null;
        private EventHandler m_eventHandlerUnloadAddin = null;
        /// <summary>
        /// Request flag shared by the load event handlers and OnIdle: the handlers set it, and
        /// OnIdle clears it and performs the navigation.
        /// </summary>
        private bool m_doLoadStartPage = false;

        private EmergencyAction m_emergencyAction = new EmergencyAction();
        private Quadato.DorvaLix.Base.Context m_context = null;
        private string caption = sOriginCaption;

        #endregion

        #region public methods
        public EEplanInfoViewBar()
        {
            InitializeComponent();

            m_eventHandlerIdle = new EventHandler();
            // The bar subscribes to the host's idle notification by event name, so a flagged
            // start-page load runs on the next idle call rather than inside the event that
            // requested it.
            m_eventHandlerIdle.SetEvent("onIdle.Bool.App");
            m_eventHandlerIdle.EplanNameEvent += new EventHandlerNameFunction(OnIdle);

            m_eventHandlerUnloadAddin = new EventHandler();
            m_eventHandlerUnloadAddin.SetEvent("onAddin.Unload");
            m_eventHandlerUnloadAddin.EplanNameEvent += new EventHandlerNameFunction(OnUnloadAddin);

            // A Load raised by the emergency action requests the same deferred start-page
            // navigation as the browser's Loaded event.
            m_emergencyAction.Load += new LoadEventHandler(LoadStartPage);
            WebBrowser.Loaded += new RoutedEventHandler(WebBrowser_Loaded);
            // CoreWebView2 exists only after initialization completes, so the host object is
            // registered here; page scripts reach the bar's EmergencyAction under the name
            // "emergencyAction".
            WebBrowser.CoreWebView2InitializationCompleted += (sender, e) =>
            {
                WebBrowser.CoreWebView2.AddHostObjectToScript("emergencyAction", m_emergencyAction);
            };
        }

        private void WebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            m_doLoadStartPage = true;
        }

        private void LoadStartPage(object sender, EventArgs e)
        {
            m_doLoadStartPage = true;
        }


        private void OnIdle(IEventParameter iEventParameter, string strNameOfEvent)
        {
            if (m_doLoadStartPage)
            {
                // The flag is cleared before navigating, so later idle calls do nothing until
                // another event sets it again. This path skips the reachability check and fallback
                // image, and an empty start address leaves the current page.
                m_doLoadStartPage = false;
                string sStartAddress = EEplanInfoService.GetStartAddress();
                if (!string.IsNullOrEmpty(sStartAddress))
                {
                    WebBrowser.Source = new Uri(sStartAddress);
                }
            }
        }

        private void OnUnloadAddin(IEventParameter iEventParameter, string strNameOfEvent)
        {
            var param = new Quadato.DorvaLix.ApplicationFramework.EventParameterString(iEventParameter);
            string addinName = param.String;
            if (addinName.Contains("EEplanInfoView"))
            return;
        }

        private void ExecuteCommandCut(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void ExecuteCommandCopy(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void ExecuteCommandPaste(object sender, ExecutedRoutedEventArgs e)
        {
        }


        private void ExecuteCommandDelete(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void EnableCommands(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every routed command bound to this handler is reported as executable. Handled stops
            // the query from routing further.
            e.CanExecute = true;
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// IDialog-Members
        /// </summary>
        #region IDialog members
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
                return 680;
            }
        }

        /// <summary>
        /// IDialogBar-Members
        /// </summary>
        #region IDialogBar members
        public void loadDialogBar()
        {
            // The address saved by clearDialogBar is preferred, so a bar closed on page X reopens
            // on X. The start address is used only when nothing was saved.
            string sAddress = EEplanInfoService.GetAddress();

            if (string.IsNullOrEmpty(sAddress))
            {
                sAddress = EEplanInfoService.GetStartAddress();
            }

            caption = sOriginCaption;
            ShowCaption();

            LoadPageInBrowser(sAddress);
        }

        public void clearDialogBar()
        {
            string sEPLANImage = EEplanInfoService.GetEplanImage();

            // The address is saved only when the browser exists, has a non-empty source and is not
            // showing the placeholder image. After an unreachable site, the next load therefore
            // retries the previously saved real page instead of the image.
            if (WebBrowser != null && WebBrowser.Source != null
                && !string.IsNullOrEmpty(WebBrowser.Source.ToString()) && WebBrowser.Source.ToString() != sEPLANImage)
            {
                EEplanInfoService.SetAddress(WebBrowser.Source.ToString());
            }

            if (WebBrowser != null)
            {
                // Nulling the field after disposal makes the checks in close and Dispose skip the
                // already released browser.
                WebBrowser.Dispose();
                WebBrowser = null;
            }
        }

        public void saveDialogBar()
        {
        }
        #endregion

        #region IDialogClose Members
        public void close()
        {
            if (WebBrowser != null)
            {
                WebBrowser.Dispose();
                WebBrowser = null;
            }
        }
        #endregion

        #region ICallingContext
        public object Context
        {
            get
            {
                return m_context;
            }
            set
            {
                // The cast throws InvalidCastException for a value that is not a Context. Setting
                // the context always loads the start address, never the saved one.
                m_context = (Context)value;
                string sAddress = EEplanInfoService.GetStartAddress();

                if (!string.IsNullOrEmpty(sAddress))
                {
                    LoadPageInBrowser(sAddress);
                }
            }
        }

        #endregion

        #region private  methods
        private void LoadPageInBrowser(string sAddress)
        {
            // An empty address leaves the browser unchanged. new Uri throws UriFormatException for
            // a malformed address.
            if (!string.IsNullOrEmpty(sAddress))
            {
                //WebBrowser normally only loads apps and websites through HTTP/HTTPS protocols.
                if (EEplanInfoService.IsWebAddressReachable(sAddress))
                {
                    WebBrowser.Source = new Uri(sAddress);
                }
                else
                {
                    // The warning text is built by inserting the unreachable address into the
                    // message format before the placeholder image is loaded.
                    ECloudMessageHelper.FixMessage(string.Format(ECloudMessageHelper.GetServiceNotReachableNessage(), sAddress), MessageLevel.Warning);
                    WebBrowser.Source = new Uri(EEplanInfoService.GetEplanImage());
                }

            }
        }
        #endregion
        #endregion

        #region IDisposable Members

        // Implement the Dispose pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each resource is released only when disposing is true and then set to null, so repeated
        /// Dispose calls, or a call after close or clearDialogBar, skip what is already gone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

                if (WebBrowser != null)
                {
                    WebBrowser.Dispose();
                    WebBrowser = null;
                }

                if (m_eventHandlerIdle != null)
                {
                    m_eventHandlerIdle.Dispose();
                    m_eventHandlerIdle = null;
                }

                if (m_eventHandlerUnloadAddin != null)
                {
                    m_eventHandlerUnloadAddin.Dispose();
                    m_eventHandlerUnloadAddin = null;
                }

                if (m_context != null)
                {
                    m_context.Dispose();
                    m_context = null;
                }

            }
        }
        #endregion
    }
}
