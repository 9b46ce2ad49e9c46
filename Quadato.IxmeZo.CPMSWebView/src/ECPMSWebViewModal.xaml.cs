/*
 * Modal dialog that hosts the parts frontend for a selection started by an action. The host passes
 * a Context through the Context setter. Its Link parameter, if set, becomes the page URL, and the
 * context is handed to the P8Callback that script sees as p8callback. When the page calls Select,
 * the callback fills the context with the part data and closes the dialog through the state
 * manager's OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using Microsoft.Web.WebView2.Core;

namespace Quadato.IxmeZo.CPMSWebView
{
    /// <summary>
    /// Interaktionslogik für ECPMSWebViewModal.xaml
    /// </summary>
    public partial class ECPMSWebViewModal : UserControl, IDialog, ICallingContext, IDialogState
    {
        readonly P8Callback p8Callback;
        private IDialogStateManager? m_dlgStateMgr;

        public ECPMSWebViewModal()
        {
            InitializeComponent();

            // The callback is created once and kept, so the instance given to script is the same
            // one that later receives the calling context.
            p8Callback = new P8Callback();
            p8Callback.WebDlg = this;

            WebBrowser.CoreWebView2InitializationCompleted += CpmsWv_CoreWebView2InitializationCompleted;
        }

        void CpmsWv_CoreWebView2InitializationCompleted(object? sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // Script can reach p8callback only after this event has fired.
            WebBrowser.CoreWebView2.AddHostObjectToScript("p8callback", p8Callback);
        }

        public object? Context
        {
            set
            {
                Context callingContext = value as Context;

                // Only load the page if link is set, otherwise the site is already loaded
                string url = string.Empty;
                callingContext.GetParameter("Link", ref url);
                if (!string.IsNullOrEmpty(url))
                {
                    WebBrowser.Source = new Uri(url);
                }

                // Select reads CallingContext when it runs, so this setter has to run before the
                // page calls back.
                p8Callback.CallingContext = callingContext;
            }
        }

        public string Caption => Properties.Resources.CPMSCaption;
        public bool IsTabsheet => false;
        public int UniqueBarID => 701;

        public void close()
        {
            if (WebBrowser != null)
            {
                WebBrowser.Dispose();
                WebBrowser = null;
            }
        }

        public IDialogStateManager? DialogStateManager
        {
            get
            {
                return m_dlgStateMgr;
            }
            set
            {
                m_dlgStateMgr = value;
            }
        }

        /// <summary>
        /// Calls OK only when a state manager was assigned; otherwise the dialog stays open.
        /// </summary>
        public void CloseDialog()
        {
            if (DialogStateManager != null)
            {                
                DialogStateManager.OK();
            }
        }
    }
}
