/*
 * Reports the portal login state back to the caller as three possible values. When the state is
 * still undetermined and the caller asks for a login, it runs the navigator initialisation action
 * and checks the state again. "LoginSuccessful" is returned as "maybe", "1" or "0", and a
 * successful login also returns the session id and the EDP version.
 */
using System;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;

namespace Quadato.QuariLio.EData
{
    class GetEDataLoginAction : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            // null means the login state is not known yet. Only then can a login be triggered.
            bool? result = PortalLogin.loginSuccessful();
            if (!result.HasValue)
            {
                string login = "";
                oActionCallingContext.GetParameter("Login", ref login);
                // the value may be given as "true"/"false" or as "1"
                bool do_login = false;
                if (! Boolean.TryParse(login, out do_login))
                {
                    // Any other text, including an empty value or "0", counts as false.
                    do_login = login == "1";
                }

                if (do_login)
                {
                    CommandLineInterpreter commandLocal = new CommandLineInterpreter();
                    // The caller's own context is passed on to XDataPortalNavigatorInit, so that
                    // action can read the same parameters.
                    commandLocal.Execute("XDataPortalNavigatorInit", oActionCallingContext);
                    result = PortalLogin.loginSuccessful();
                }
            }

            // If the login is still undetermined after the optional attempt, "maybe" is returned.
            if (!result.HasValue)
            {
                oActionCallingContext.AddParameter("LoginSuccessful", "maybe");
            }
            else if (result == true)
            {
                oActionCallingContext.AddParameter("LoginSuccessful", "1");
                oActionCallingContext.AddParameter("SessionId", PortalLogin.getSessionId());
                oActionCallingContext.AddParameter("EDPVersion", PortalLogin.getEDPVersion());
            }
            else
            {
                oActionCallingContext.AddParameter("LoginSuccessful", "0");
            }

            // Returns true in every case; the outcome is carried only by the parameters.
            return true;
        }
        
        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }
        
        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "GetEDataLoginAction";
            Ordinal = 20;
            
            return true;
        }
    }
}
