/*
 * The add-in entry point. On initialisation it sets the resource culture from the GUI language,
 * sets the default proxy and passes the stored timeout setting to PortalLogin. On GUI
 * initialisation it registers the factories for the proxy settings and import confirmation
 * dialogs.
 */
using System;
using System.Globalization;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.ObsaDex.WPF;

namespace Quadato.QuariLio.EData
{
    public class EDataAddIn : IQuariLio
    {
        private string mGuiLanguage = "en-US";

        public bool OnRegister(ref bool bLoadOnStart)
        {
            // The add-in is registered so that it is not loaded at startup.
            bLoadOnStart = false;
            return true;
        }

        public bool OnUnregister()
        {
            return true;
        }

        public bool OnInit()
        {
            W3.Utils.EplGuiLanguage guiLanguage = new W3.Utils.EplGuiLanguage();
            // The underscore is replaced because CultureInfo expects a hyphen, so "de_DE" becomes
            // "de-DE".
            mGuiLanguage = guiLanguage.getGuiLanguage().Replace("_", "-");
            Properties.Resources.Culture = new CultureInfo(mGuiLanguage);
            Quadato.DorvaLix.Base.Internal.ProxyService.SetDefaultProxy();
            // The timeout setting is parsed as base 10. A null setting gives 0, and non-numeric
            // text throws a FormatException out of OnInit.
            PortalLogin.setTimeout(Convert.ToInt32(new Settings().GetStringSetting(SettingsPaths.SETTING_TIMEOUT, 0), 10));
            return true;
        }

        public bool OnInitGui()
        {
            new DialogFactory("DataPortalProxySettings", typeof(WPFProxySettingsDialog));
            // The same WPF proxy settings type is registered twice, once as a dialog and once as a
            // dialog bar.
            new DialogBarFactory("DataPortalProxySettingsBar", typeof(WPFProxySettingsDialog));
            new DialogFactory("WPFImportConfirmDialog", typeof(WPFImportConfirmDialog));
            return true;
        }

        public bool OnExit()
        {
            return true;
        }
    }
}
