/*
 * Hosts the supplier portal's configurator in a WPF WebBrowser inside an EPLAN modal dialog. The
 * caller builds the dialog with the template values, and init then publishes a new shared portal
 * proxy, logs in and navigates to the configurator page. Every navigation goes through
 * webBrowser_Navigating. The import callback URL is cancelled there and turned into a part import
 * through the proxy; on success the handler sets Completed and PartNumber and closes the dialog
 * with OK. After the modal call returns, the caller reads Completed and PartNumber to decide
 * whether to assign the part.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.QuariLio.EData;

using Quadato.ObsaDex.WPF.Interfaces.DialogServices;


namespace Quadato.QuariLio.EdpAdapter
{
    /// <summary>
    /// Interaction logic for EdpConfiguratorDialogWPF.xaml
    /// </summary>
    public partial class EdpConfiguratorDialogWPF : UserControl, IDialog
    {
        /// <summary>
        /// Taken from the shared EDataPortalProxy instance in init, so init must run before any
        /// navigation reaches the import branch.
        /// </summary>
        private EDataPortalProxy mEdpProxy;
        private Boolean mCompleted = false;
        private String mPartNumber;

        String mConfiguratorName;
        String mConfiguratorCust1;
        String mTemplateManufacturer;
        String mPortalUrl;
        String mTemplateOrdernumber;

        public EdpConfiguratorDialogWPF()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Any template value passed as null leaves its query parameter out of the configurator
        /// URL; mPortalUrl only seeds the proxy, not the page address.
        /// </summary>
        public EdpConfiguratorDialogWPF(string configuratorName, string configuratorCust1, string manufacturer, string ordernumber, string portalUrl)
        {
            InitializeComponent();
            Completed = false;
            PartNumber = "";

            mConfiguratorName = configuratorName;
            mConfiguratorCust1 = configuratorCust1;
            mTemplateManufacturer = manufacturer;
            mTemplateOrdernumber = ordernumber;
            mPortalUrl = portalUrl;
        }

        public string Caption
        {
            get { return IxmeZo.EdpAdapter.Properties.Resources.EPDConfigurator; }
        }

        public Boolean IsTabsheet
        {
            get { return false; }
        }

        public Object Context {
            set {
                m_Context = value as Quadato.DorvaLix.Base.Context;
            }
	    }

        private Quadato.DorvaLix.Base.Context m_Context = null;

        private Quadato.ObsaDex.WPF.Interfaces.DialogServices.IDialogStateManager m_dlgStateMgr = null;
        public Quadato.ObsaDex.WPF.Interfaces.DialogServices.IDialogStateManager DialogStateManager
        {
            get { return m_dlgStateMgr; }
	        set { m_dlgStateMgr = value; }
        }

        public void init()
        {
            // Replaces the process-wide proxy instance with one for this portal URL, so later
            // getInstance callers also see this connection.
            EDataPortalProxy.setInstance(new EDataPortalProxy(mPortalUrl));
            mEdpProxy = EDataPortalProxy.getInstance();

            // The page address starts from the SETTING_BASEURL setting, which must end with a path
            // separator because "portal.php?" is appended directly.
            String portalUrl = new Settings().GetStringSetting(SettingsPaths.SETTING_BASEURL, 0) + "portal.php?";
            // The configurator name goes into the URL unencoded; for example "ehconfigurator"
            // yields "action=ehconfigurator-open".
            portalUrl += "action=" + mConfiguratorName + "-open";
            portalUrl += "&context=configurator";
            
            // Manufacturer, order code and CUST1 are URL-encoded because they come from article
            // data and may contain spaces or reserved characters.
            if(mTemplateManufacturer != null){
                portalUrl += "&mf=" + System.Web.HttpUtility.UrlEncode(mTemplateManufacturer);
            }
            portalUrl += "&qfs=1&clang=de_DE&erroraction=api-importPart";

            if (mTemplateOrdernumber != null)
            {
                portalUrl += "&ORDERCODE=" + System.Web.HttpUtility.UrlEncode(mTemplateOrdernumber);
            }

            if (mConfiguratorCust1 != null)
            {
                portalUrl += "&CUST1=" + System.Web.HttpUtility.UrlEncode(mConfiguratorCust1);
            }
            // loginAndUpdateUrl returns the address to navigate to; new Uri throws
            // UriFormatException if that is not an absolute URI.
            string loginUrl = PortalLogin.loginAndUpdateUrl(portalUrl);
            webBrowser.Navigate(new System.Uri(loginUrl));

        }

        public Boolean isValid()
        {
            return true;
        }

        public void reload()
        {
        }

        public void save()
        {
        }

        /// <summary>
        /// Becomes true only after a successful import in webBrowser_Navigating, and every
        /// navigation first resets it to false.
        /// </summary>
        public Boolean Completed
        {
            get 
            {
                return mCompleted;
            }
            set 
            {
                mCompleted = value;
            }
        }

        public String PartNumber
        {
            get
            {
                return mPartNumber;
            }
            set
            {
                mPartNumber = value;
            }
        }

        /// <summary>
        /// Only a URL containing "api-importConfiguredPart" anywhere in its text is intercepted;
        /// all other navigations load normally and leave Completed false.
        /// </summary>
        private void webBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            Boolean websiteHandled = false;
            Completed = false;

            if (e.Uri.ToString().Contains("api-importConfiguredPart"))
            {
                UrlQuery urlQuery = new UrlQuery(e.Uri, true);
                // Cancelling stops the browser from loading the callback URL, which serves only as
                // a message carrying partnr, manifest and PHPSESSID.
                e.Cancel = true;

                string partnr = urlQuery.getValue("partnr");
                string manifestUrl = urlQuery.getValue("manifest");

                // Passing the page's session id to the proxy lets the import request run in the
                // same portal session as the browser.
                String phpSessionId = urlQuery.getValue("PHPSESSID");
                mEdpProxy.setPhpSessId(phpSessionId);

                mEdpProxy.EDataManifestStore.getManifestUrl(manifestUrl);
                // The manifest URL is resolved through the proxy's manifest store and imported. If
                // the import returns false, the dialog stays open with Completed false.
                if (mEdpProxy.handleImportRequest(mEdpProxy.EDataManifestStore.getManifestUrl(manifestUrl), ""))
                {

                    // PartNumber is the callback's partnr value, which the caller later writes
                    // into the article reference.
                    Completed = true;
                    PartNumber = partnr;
                    websiteHandled = true;
                }

            }
            if (websiteHandled)
            {
                /* OK-Button zum Schließen des Dialogs */
                Window thisWindow = Window.GetWindow(this);

                // Closing through the state manager ends the modal dialog with OK; without a state
                // manager the dialog stays open even after a successful import.
                if (m_dlgStateMgr != null)
                    m_dlgStateMgr.OK();
            }
            return;
        }
    }
}
