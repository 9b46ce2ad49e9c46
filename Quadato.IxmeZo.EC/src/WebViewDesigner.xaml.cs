/*
 * Dockable dialog that hosts the browser control for the macro designer and ties the control's
 * lifetime to BrowserUtility. The constructor hands the control to BrowserUtility under the dialog
 * name "TypicalUI", close removes it again, and the finalizer shuts it down. On initialization,
 * the dialog's dispatcher is published through WebViewConfiguratorDispatcher. The dialog-bar load,
 * clear and save hooks have nothing to do.
 */
using System.Windows;
using System.Windows.Controls;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using Quadato.ECBridge;
using Quadato.IxmeZo.EC.UI;

namespace Quadato.IxmeZo.EC
{
    /// <summary>
    /// Configurator for Quadato Macros
    /// </summary>
    public partial class WebViewDesigner : UserControl, IDialog
    {
        #region Member Variables
        /// <summary>
        /// Dispatcher for webview object, which actualy creates it
        /// </summary>
        private WebViewConfiguratorDispatcher _configuratorDispatcher;

        /// <summary>
        /// Passed to PostInitBrowser as the dialog's name.
        /// </summary>
        private const string DialogName = "TypicalUI";
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Configurator for Quadato Marcos
        /// </summary>
        public WebViewDesigner()

        {
            InitializeComponent();
            // Browser is assigned by InitializeComponent, so this call must follow it.
            BrowserUtility.PostInitBrowser(Browser, DialogName);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~WebViewDesigner()
        {
            // Runs only when the garbage collector finalizes the dialog, on the finalizer thread;
            // close handles removal when the dialog closes.
            BrowserUtility.Shutdown(Browser);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clean up when dialog closed
        /// </summary>
        public void close()
        {
            BrowserUtility.RemoveBrowser(Browser);
        }
        #endregion

        #region IDialog Members
        /// <summary>
        /// Gets a value indicating whether it is tabsheet
        /// </summary>

       public bool IsTabsheet => false;

        /// <summary>
        /// Gets the caption
        /// </summary>
        public string Caption
        {
            get { return XEcResstringProvider.GetMenuNode() + " " + XEcResstringProvider.GetMenuDesigner(); }
        }

        /// <summary>
        /// Gets the id of DialogBar
        /// ID for design dialog, must be unique
        /// </summary>
        public int UniqueBarID
        {
            get { return 157; }
        }

        /// <summary>
        /// Loads the DialogBar
        /// </summary>
        public void loadDialogBar()
        {
        }

        /// <summary>
        /// Clears DialogBar
        /// </summary>
        public void clearDialogBar()
        {
        }

        /// <summary>
        /// Saves the DialogBar
        /// </summary>
        public void saveDialogBar()
        {
        }

        private void Browser_Initialized(object sender, System.EventArgs e)
        {
            // This handler is named for the browser but is wired in XAML to the UserControl's
            // Initialized event. Dispatcher belongs to the thread that created the dialog.
            _configuratorDispatcher = new WebViewConfiguratorDispatcher(Dispatcher);
        }
        #endregion
    }
}
