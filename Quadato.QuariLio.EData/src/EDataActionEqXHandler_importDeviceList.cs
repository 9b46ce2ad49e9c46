/*
 * Handles the portal's device-list import request. It takes the current project, reads the
 * manifest location, an optional part number and the session id from the Link URL, and passes them
 * to EDataPortalProxy.handleDeviceListImportRequest.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.HEServices;
using Quadato.SOA.Utils;
using System;

namespace Quadato.QuariLio.EData
{
    class EDataActionEqXHandler_importDeviceList : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            bool result = true; // assume success
            // Result is added as "1" before anything is checked, so even the no-project path
            // reports success.
            oActionCallingContext.AddParameter("Result", result ? "1" : "0");

            String linkString = "";
            oActionCallingContext.GetParameter("Link", ref linkString);

            SelectionSet selectionSet = new SelectionSet();
            Project project = selectionSet.GetCurrentProject(true);

            if (project == null)
            {
                EMessageBox.ShowError(null, Properties.Resources.NoProject, Properties.Resources.ImportDeviceList);
                return true;
            }

            // A malformed or relative Link throws here, after Result has already been added.
            UrlQuery query = new UrlQuery(new Uri(linkString), true);
            String manifestloc = query.getValue("manifest");
            String partno = ""; 
            // Without partnr, an empty part number is passed on to the proxy.
            if (query.contains("partnr") )
                partno = query.getValue("partnr");

            String phpsessid = query.getValue("PHPSESSID");
            
            EDataPortalProxy prox = new EDataPortalProxy(linkString);
            // The session id from the link is set on the proxy before the import, so the request
            // runs in that portal session.
            prox.setPhpSessId(phpsessid);

            prox.handleDeviceListImportRequest(manifestloc, partno, project);

            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "EDataActionEqXHandler_api-importDeviceList";
            Ordinal = 20;

            return true;
        }
    }
}
