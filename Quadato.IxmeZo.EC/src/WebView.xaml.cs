/*
 * Hosts the configurator page in a docked dialog bar. The constructor builds the browser from XAML
 * and hands it to BrowserUtility under the name ConfiguratorUI, which is the same key
 * BrowserService uses for configurator bindings and the start URL. The Initialized event, wired in
 * the XAML, wraps this control's UI dispatcher for later host calls. close disposes the browser,
 * while the finalizer only drops it from the shared list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Eplan.ECBridge;
using Quadato.IxmeZo.EC.UI;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;

namespace Quadato.IxmeZo.EC
{
    public partial class WebView : UserControl, IDialog
    {
        private WebViewConfiguratorDispatcher _configuratorDispatcher;
        /// <summary>
        /// This is the key into BrowserRepository. Changing it breaks the link to the bindings and
        /// URL stored under ConfiguratorUI.
        /// </summary>
        private const string DialogName = "ConfiguratorUI";

        public WebView()
        {
            InitializeComponent();
            BrowserUtility.PostInitBrowser(Browser, DialogName);
        }

        ~WebView()
        {
            BrowserUtility.Shutdown(Browser);
        }

        public void close()
        {
            BrowserUtility.RemoveBrowser(Browser);
        }

        #region IDialogBar

        /// <inheritdoc />
        public bool IsTabsheet
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc />
        public string Caption
        {
            get
            {
                return XEcResstringProvider.GetMenuNode() + " " + XEcResstringProvider.GetMenuConfigurator();
            }
        }

        /// <inheritdoc />
        public int UniqueBarID
        {
            get
            {
                return 156;
            }
        }

        /// <inheritdoc />
        public void loadDialogBar()
        {
        }

        /// <inheritdoc />
        public void clearDialogBar()
        {
        }

        /// <inheritdoc />
        public void saveDialogBar()
        {
        }

        #endregion

        private void Browser_Initialized(object sender, EventArgs e)
        {
            _configuratorDispatcher = new WebViewConfiguratorDispatcher(this.Dispatcher);
        }
    }
}
