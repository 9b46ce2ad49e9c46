/*
 * Code-behind for a dockable dialog bar that hosts a WebView2 control showing the eManage page.
 * Once the control is loaded, it navigates to the URL in a user setting. Once the control's core
 * finishes initializing, a new EManageJsConnector is attached as "platformservice". Closing
 * disposes the control and clears the field.
 */
using System;
using System.Windows;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF.Interfaces.DialogServices;
using Microsoft.Web.WebView2.Core;

namespace Quadato.IxmeZo.EManage
{
    /// <summary>
    /// Interaction logic for EManageWebViewBar.xaml
    /// </summary>
    public partial class EManageWebViewBar : IDialog
    {
        public EManageWebViewBar()
        {
            InitializeComponent();

            WebBrowser.Loaded += WvBar_Loaded;
            WebBrowser.CoreWebView2InitializationCompleted += WvBar_CoreWebView2InitializationCompleted;
        }

        private void WvBar_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // If initialization failed, the page runs without the host object, so its calls into
            // platformservice are unavailable.
            if (!e.IsSuccess || WebBrowser?.CoreWebView2 == null)
                return;
            WebBrowser.CoreWebView2.AddHostObjectToScript("platformservice", new EManageJsConnector(WebBrowser));
        }

        private void WvBar_Loaded(object sender, RoutedEventArgs e)
        {
            var settings = new Settings();
            var url = string.Empty;
            try
            {
                // A failure reading the setting is treated like an empty value, and no navigation
                // happens.
                url = settings.GetStringSetting("USER.PrjManagementGUI.EManageUrl");
            }
            catch (Exception)
            {
            }
            if (string.IsNullOrEmpty(url))
                return;
            WebBrowser.Source = new Uri(url);
        }

        public string Caption => "eManage";

        public bool IsTabsheet => false;

        public int UniqueBarID => 710;

        public void close()
        {
            if (WebBrowser == null)
                return;

            WebBrowser.Dispose();
            // Nulling the field makes a second close return early instead of disposing twice.
            WebBrowser = null;
        }
    }
}
