/*
 * Hosts the designer browser as a dialog control. The browser is set up after XAML loading,
 * removed by close, and shut down in the finalizer. Drag-and-drop is delegated to BrowserUtility,
 * and a configurator dispatcher bound to the control's WPF Dispatcher is created once the browser
 * is initialized.
 */
using Quadato.EC.Contracts.Common;
using Quadato.IxmeZo.ECCloud.UI.BrowserBinding;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quadato.IxmeZo.ECCloud.UI
{
    /// <summary>
    /// Interaction logic for WebViewCloudDesigner.xaml
    /// </summary>
    public partial class WebViewCloudDesigner : UserControl, IDialog
    {
        private WebViewCloudConfiguratorDispatcher _configuratorDispatcher;

        public WebViewCloudDesigner()
        {
            this.InitializeComponent();

            BrowserUtility.PostInitBrowser(Browser, "CloudDesignerUI");
        }

        ~WebViewCloudDesigner()
        {
            BrowserUtility.Shutdown(Browser);
        }

        public void close()
        {
            BrowserUtility.RemoveBrowser(Browser);
        }

        public bool IsTabsheet { get { return false; } }

        public string Caption
        {
            get { return "Cogineer Cloud Designer"; }
        }
        public int UniqueBarID
        {
            get { return 159; }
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
            // Created here rather than in the constructor, so it exists only after the browser
            // control has raised Initialized.
            _configuratorDispatcher = new WebViewCloudConfiguratorDispatcher(this.Dispatcher);
        }
    }
}
