/*
 * Sets up the add-in for the host. It asks to be loaded at start. During init it stores the UI
 * thread's dispatcher so that script callbacks can later run their work on it. During GUI init it
 * registers the dockable bar and the modal dialog types and a client id with the identity service.
 * OnInit has to run before any web page calls back, because the callbacks go through that stored
 * dispatcher.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.MasterData;
using Quadato.IxmeZo.CPMSWebView.Properties;
using Quadato.ObsaDex;
using System.Windows.Interop;
using System.Windows;
using Quadato.ObsaDex.WPF;
using Quadato.ObsaDex.WPF.DB;
using Quadato.IdentityClient;
using LorroVo.Utils;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System;
using System.Windows.Threading;
using Action = Quadato.DorvaLix.ApplicationFramework.Action;
using Quadato.ObsaDex.WebView2WebControl;

namespace Quadato.IxmeZo.CPMSWebView
{
    public class AddInModule : IQuariLio
    {
        public bool OnRegister(ref bool bLoadOnStart)
        {
            // The ref flag is set to true and reported back to the host together with the true
            // result.
            bLoadOnStart = true;
            return true;
        }

        public bool OnUnregister() => true;

        public bool OnInit()
        {
            // This is the dispatcher of the thread running OnInit. P8Callback and P8InsertCallback
            // invoke through it and do nothing while it is unset.
            CPMSWebViewManager.Instance.SetCurrentDispatcher(Dispatcher.CurrentDispatcher);

            return true;
        }

        public bool OnInitGui()
        {
            // The factory objects are not stored; only their construction is used here.
            new DialogBarFactory("ECPMSWebViewBar", typeof(ECPMSWebViewBar), DialogDockingOptions.DockingAllowAll,
                0);
            new DialogFactory("ECPMSWebViewModal", typeof(ECPMSWebViewModal));
            
            // The id is registered once, during GUI init, before either view can request a token.
            EIdentityClientService.Instance.Value.RegisterClientId("PartsManagementClient");

            return true;
        }

        public bool OnExit() => true;
    }
}
