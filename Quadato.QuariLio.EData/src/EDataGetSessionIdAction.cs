/*
 * Hands the current portal session id to the caller by adding it under the "PHPSESSID" parameter.
 * No login is attempted first.
 */
using Quadato.DorvaLix.ApplicationFramework;
using System;

namespace Quadato.QuariLio.EData
{
    /// <summary>
    /// Action-Klasse, die von EPLAN aufgerufen wird.
    /// Dateiname der EPLAN-Action-Klasse = IEplAction
    /// </summary>
    class EDataGetSessionIdAction : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            oActionCallingContext.AddParameter("PHPSESSID", PortalLogin.getSessionId());

            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            // This registration name matches the class name.
            Name = "EDataGetSessionIdAction";
            Ordinal = 20; // Default value
            return true;
        }
    }
}
