/*
 * Hosts the cloud configurator page as a dialog. Construction posts the browser control to the
 * browser utility under the configurator dialog name, so its bindings and start URL come from that
 * configuration. Closing removes and disposes the browser, while the finalizer only stops tracking
 * it. When the control is initialized, its dispatcher is stored for the cloud configurator
 * dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF.Interfaces;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;


namespace Quadato.IxmeZo.ECCloud.UI
{
    public partial class WebViewCloudConfigurator : UserControl, IDialog, IDialogBase, IDialogBar, IDialogClose
    {
        WebViewCloudConfiguratorDispatcher _configuratorDispatcher;

        public WebViewCloudConfigurator()
        {
            InitializeComponent();
            // InitializeComponent must run first so that the Browser field from the markup is set.
            BrowserUtility.PostInitBrowser(Browser, "CloudConfiguratorUI");
        }

        ~WebViewCloudConfigurator()
        {
            BrowserUtility.Shutdown(Browser);
        }

        public void close()
        {
            BrowserUtility.RemoveBrowser(Browser);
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
                return "Cogineer Cloud Project Builder";
            }

        }

        public int UniqueBarID
        {
            get { return 158; }
        }

        private void Browser_DragEnter(object sender, DragEventArgs e)
        {
            BrowserUtility.DragEnter(sender, e);
        }

        private void Browser_Drop(object sender, DragEventArgs e)
        {
            BrowserUtility.Drop(sender, e);
        }

        private void Browser_Initialized(object sender, EventArgs e)
        {
            _configuratorDispatcher = new WebViewCloudConfiguratorDispatcher(Dispatcher);
        }
    }
}
