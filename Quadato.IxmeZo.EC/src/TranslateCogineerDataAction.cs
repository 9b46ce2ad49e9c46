/*
 * Handles the "TranslateCogineerData" action. It acts only on the current macro project, maps the
 * requested mode to an action of the installed extension, checks the module license and calls that
 * action by reflection. Any result text goes back to the caller as the "Result" parameter. Views
 * are redrawn except when texts were only read.
 */
using Quadato.EC.Contracts.Common;
using Quadato.ECBridge;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EC.UI;

namespace Quadato.IxmeZo.EC
{
    public class TranslateCogineerDataAction : IEplAction
    {
        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "TranslateCogineerData";
            Ordinal = 20;
            return true;
        }

        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            string databaseid = null;
            string actionmode = null;
            string parameters = null;
            oActionCallingContext.GetParameter("DatabaseId", ref databaseid);
            oActionCallingContext.GetParameter("ActionMode", ref actionmode);
            oActionCallingContext.GetParameter("Languages", ref parameters);
            // DatabaseId and ActionMode must be numeric, because int.Parse throws if either is
            // missing or not a number. A database id other than the current macro project ends the
            // action with false.
            if (int.Parse(databaseid) != XEcProjectManager.Instance.CurrentMacroProjectId)
            {
                return false;
            }

            string strAction = null;
            string strParameters = string.Empty;
            var refreshviews = true;
            // Mode 0 translates, modes 1 and 3 fetch translated texts without a redraw, and mode 2
            // removes translations for the Languages parameter. Any other mode returns false, and
            // only mode 2 passes parameters on.
            switch (int.Parse(actionmode))
            {
                case 0:
                    strAction = "Translate";
                    break;
                case 1:
                case 3:
                    strAction = "GetTranslatedTexts";
                    refreshviews = false;
                    break;
                case 2:
                    strAction = "RemoveTranslation";
                    strParameters = parameters;
                    break;
            }
            if (strAction == null)
            {
                return false;
            }
            if (XEcLicenseManager.Instance.CheckModuleLicense(EModuleType.Cogineer) == false)
                return false;
            string sResult;
            // A failed load or call returns false before any result is added or views are redrawn.
            if (Utility.CallExternalCogineerAction(strAction, strParameters, out sResult) == false) return false;
            if (sResult != null)
            {
                oActionCallingContext.AddParameter("Result", sResult);
            }
            if (refreshviews)
                BrowserUtility.RedrawViews();
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }
    }

}
