/*
 * Takes the Username and Password parameters from the calling context and stores them. The
 * username goes into the user setting through Settings, the password into
 * SettingsPaths.UserPassword, and then PortalLogin is told that the login data changed.
 */
using System;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;

namespace Quadato.QuariLio.EData
{
    // Sets Password and Username.
    class EDataLoginUserAction:IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            String user = "";
            oActionCallingContext.GetParameter("Username", ref user);
            Settings stg = new Settings();
            stg.SetStringSetting(SettingsPaths.SETTING_USER, user, 0);

            String pwstring = "";
            oActionCallingContext.GetParameter("Password", ref pwstring);
            SettingsPaths.UserPassword = pwstring;
            
            // This is called after both values have been assigned, so PortalLogin sees the new
            // username and password together.
            PortalLogin.changedLoginData();
            
            return true;
        }
        
        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }
        
        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "EDataLoginUserAction";
            Ordinal = 20;
            
            return true;
        }
    }
}
