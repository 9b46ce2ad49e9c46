/*
 * Dockable bar that hosts the parts frontend in a WebView2 control. It loads the configured
 * frontend URL with context=P8View appended. Once WebView2 has initialised, it exposes a
 * P8InsertCallback to page script as p8insertcallback, so the page can insert parts and list the
 * database's part numbers. close disposes the browser and clears the field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using Microsoft.Web.WebView2.Core;
using EplanUtils = Quadato.ObsaDex.Tools.Utils;
using System.Windows.Interop;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.ObsaDex.WebView2WebControl;
using Microsoft.Web.WebView2.Core;


namespace Quadato.IxmeZo.CPMSWebView
{
    /// <summary>
    /// Interaktionslogik für ECPMSWebViewBar.xaml
    /// </summary>
    public partial class ECPMSWebViewBar : UserControl, IDialog, IDialogBar
    {
        public ECPMSWebViewBar()
        {
            InitializeComponent();

            var cpmsFrontendUrl = CPMSWebViewManager.Instance.GetCpmsFrontendUrl();
            // The query string is appended as is, so a URL ending in "/app" becomes
            // "/app?context=P8View".
            var withParamLog = cpmsFrontendUrl + "?context=P8View";

            // Like the modal dialog, only load the page if the frontend URL is set
            if (!string.IsNullOrEmpty(cpmsFrontendUrl))
            {
                WebBrowser.Source = new Uri(withParamLog);
            }
            // The host object can only be added once CoreWebView2 exists, which is what this event
            // signals.
            WebBrowser.CoreWebView2InitializationCompleted += CpmsWebView_CoreWebView2InitializationCompleted;
        }

        void CpmsWebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // A new callback instance is given to each initialised browser; the instance holds no
            // state.
            WebBrowser.CoreWebView2.AddHostObjectToScript("p8insertcallback", new P8InsertCallback());
        }

        public string Caption => "Cloud Parts Management System";
        public bool IsTabsheet => false;
        /// <summary>
        /// 700 keeps this bar distinct from the modal dialog, which uses 701.
        /// </summary>
        public int UniqueBarID => 700;

        public void close()
        {
            if (WebBrowser != null)
            {
                WebBrowser.Dispose();
                WebBrowser = null;
            }
        }
    }
}
