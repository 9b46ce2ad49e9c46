/*
 * Shows a data portal download list as a modal dialog page hosted in a web view. Once the web
 * view's core finishes initializing, the handler looks up the registered app entry for this
 * module, passes the entry and the web view to LoadAssembly, and navigates to the app's URL with
 * /download-list appended. The IDialog members give a fixed caption, hold the context and dialog
 * services set by the host, and dispose the web view on close, while the init, reload and save
 * hooks do nothing.
 */
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.ECloudSolutionsView;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using System;
using System.Linq;
using System.Windows.Controls;

namespace Quadato.IxmeZo.EDPCloud.View
{
    /// <summary>
    /// Interaction logic for ModalDataPortalDownloadListView.xaml
    /// </summary>
    public partial class ModalDataPortalDownloadListView : UserControl, IDialog
    {
        private IDialogStateManager _IDialogStateManager;

        private IDialogComponent _IDialogComponent;

        private Context _context;

        public ModalDataPortalDownloadListView()
        {
            InitializeComponent();
            // Source is set only from this handler, after the core has initialized.
            this.WebBrowser.CoreWebView2InitializationCompleted += WebBrowser_CoreWebView2InitializationCompleted; ;
        }
        private void WebBrowser_CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e) 
        {
            // If the app list is null or no entry matches this module name, nothing is loaded and
            // the web view gets no source.
            var eplan = ECloudAppService.Apps?.FirstOrDefault(item => item.module == "Eplan.IxmeZo.EDPCloud");
            if (eplan != null)
            {
                ECloudAppService.LoadAssembly(eplan, this.WebBrowser);

                this.WebBrowser.Source = new Uri(eplan.url + "/download-list");
            }
        }


        #region Implementation of IDialog

        /// <summary>
        /// The dialog is never shown as a tab sheet.
        /// </summary>
        public bool IsTabsheet
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The caption of the dialog
        /// </summary>
        public string Caption
        {
            get
            {
                return "EDP";
            }
        }

        /// <summary>
        /// The calling context
        /// </summary>
        public object Context
        {
            get
            {
                return _context;
            }
            set
            {
                // A value of any other type is stored as null.
                _context = (value as Context);
            }
        }

        /// <summary>
        /// The dialog state manager
        /// </summary>
        public IDialogStateManager DialogStateManager
        {
            get
            {
                return _IDialogStateManager;
            }
            set
            {
                _IDialogStateManager = value;
            }
        }

        /// <summary>
        /// The dialog component
        /// </summary>
        public IDialogComponent Component
        {
            get
            {
                return _IDialogComponent;
            }
            set
            {
                _IDialogComponent = value;
            }
        }

        public void close()
        {
            // The disposed web view is not recreated by this class.
            if (this.WebBrowser != null)
                this.WebBrowser.Dispose();
        }

        public void init()
        {
        }

        /// <summary>
        /// Checks whether the dialog is valid
        /// </summary>
        /// <returns>
        /// true if valid, false otherwise
        /// </returns>
        public bool isValid()
        {
            return true;
        }

        public void reload()
        {

        }

        public void save()
        {

        }

        #endregion
    }
}
