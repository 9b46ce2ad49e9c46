/*
 * Passes a data version from the calling link to the "EDPUtilityAction" helper as a
 * "SetEdpDataVersion" request. It does not first collect or upload a parts list. The host finds
 * the class through the name set in OnRegister.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Electrical;
using Quadato.DorvaLix.DataModel.EObjectHandling;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.SOA.Utils;
using LorroVo.Utils;
using System;
using System.Web;
using System.Windows.Forms;

namespace Quadato.QuariLio.EData
{
    /// <summary>
    /// Action-Klasse, die von EPLAN aufgerufen wird.
    /// Dateiname der EPLAN-Action-Klasse = IEplAction
    /// </summary>
    class EDataActionEqXHandler_skiplocalpartcheck : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            bool bActionResult = false;

            string url = "";

            oActionCallingContext.GetParameter("Link", ref url);

            // The version is read from the query string of the "Link" parameter, and the value
            // from Get is passed on unchanged. Get returns null when the link has no such
            // parameter. The Uri constructor throws if Link is empty or not absolute, and nothing
            // here catches that.
            string edpDataVersion = HttpUtility.ParseQueryString(new Uri(url).Query).Get(Protocol.LocalDataportalVersionParameter);

            ActionCallingContext callingContext = new ActionCallingContext();
            callingContext.AddParameter("action", "SetEdpDataVersion");
            callingContext.AddParameter("EdpDataVersion", edpDataVersion);

            // The helper's return value is not checked.
            new CommandLineInterpreter().Execute("EDPUtilityAction", callingContext);

            oActionCallingContext.AddParameter("Result", bActionResult ? "1" : "0");

            return true;
        }

        //anything in addition will become parameter value eg. api-skiplocalpartcheck?version=1234
        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            // Callers use this name, not the class name, to invoke the action.
            Name = "EDataActionEqXHandler_api-skiplocalpartcheck";
            Ordinal = 20; // Default value
            return true;
        }
    }
}
