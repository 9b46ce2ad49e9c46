/*
 * Starts part selection in the portal web view when it is called with mode "Selection"; any other
 * mode does nothing and returns true. It reads an optional preselected part number and a function
 * object id, builds a portal URL from the base URL setting, the GUI and displayed languages and a
 * filter, and passes that URL through the portal login. After a successful login it puts the URL,
 * action and context into the same calling context and runs the web view action. Login failures
 * and exceptions are shown in an error box, and the method still returns true.
 */
namespace Quadato.QuariLio.EData 
{
using System;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using System.Windows.Forms;
using Quadato.SOA.Utils;
using System.Web;
using Quadato.DorvaLix.DataModel;

internal partial class StartEDataPartSelection : IEplAction
    {
        public bool Execute(ActionCallingContext ctx)
        {
            string mod = "";
            ctx.GetParameter("Modus", ref mod);
            // The parameter values are case-sensitive; only the exact text "Selection" opens the
            // portal.
            if (mod == "Selection")
            {
                string preselectpartnr = "";
                string uriAction = "select";
                string uriContext = "select";
                string funxml = "";

                ctx.GetParameter("PreSelectPartnr", ref preselectpartnr);

                string funid = "";
                ctx.GetParameter("ObjectId", ref funid);

                string funextid = getCodeLetter(funid);
                funxml = getFilterXml(funid, preselectpartnr);
                Settings settings = new Settings();
                string showLang = settings.GetStringSetting("USER.SYSTEM.GUI.LANGUAGE", 0);
                string dispLang = settings.GetStringSetting("USER.TRANSLATE.DISPLAYED_LANGUAGE", 0);

                string dispLang2;
                // The sentinel "##_##" in the displayed-language setting makes the GUI language
                // the content language too; any other value is sent as clang unchanged.
                if (dispLang == "##_##")
                {
                    dispLang2 = showLang;
                }
                else
                {
                    dispLang2 = dispLang;
                }
                string url = null;
                // The base URL is joined directly with "portal.php", so the setting has to end
                // with a path separator. The part number and filter are URL-encoded, for example
                // "A B" becomes "A+B", while the two language values and the protocol version
                // parameter are inserted as written.
                string eDataUrl = settings.GetStringSetting(SettingsPaths.SETTING_BASEURL, 0);
                if (uriAction == "select")
                {
                    // With no preselected part the portal is opened with action=start and an empty
                    // partnr; otherwise the action is select for that part.
                    if (preselectpartnr == null || preselectpartnr == "")
                    {
                        url = string.Format(eDataUrl + "portal.php?context={0}&action=start&partnr={1}&funxml={2}&lang={3}&clang={4}&{5}", uriContext, System.Web.HttpUtility.UrlEncode(preselectpartnr), System.Web.HttpUtility.UrlEncode(funxml), showLang, dispLang2, Protocol.VersionAsCgiParameter);
                    }
                    else
                    {
                        url = string.Format(eDataUrl + "portal.php?context={0}&action={1}&partnr={2}&funxml={3}&lang={4}&clang={5}&{6}", uriContext, uriAction, System.Web.HttpUtility.UrlEncode(preselectpartnr), System.Web.HttpUtility.UrlEncode(funxml), showLang, dispLang2, Protocol.VersionAsCgiParameter);
                    }
                }

           
                try
                {
                    // The URL used from here on is the one returned by the login call, so anything
                    // the login adds to it reaches the web view.
                    url = PortalLogin.loginAndUpdateUrl(url);
                    if (PortalLogin.loginSuccessful() == true)
                    {
                        ctx.AddParameter("URL", url);
                        ctx.AddParameter("URIAction", uriAction);
                        ctx.AddParameter("URIContext", uriContext);

                        Quadato.DorvaLix.ApplicationFramework.CommandLineInterpreter cli = new Quadato.DorvaLix.ApplicationFramework.CommandLineInterpreter();
                        cli.Execute("EDPWebViewPartSelection", ctx);
                        // The web view action runs with the same context, so its DialogModalResult
                        // is read back here; "0" is the default when it sets none.
                        string DialogResult = "0";
                        ctx.GetParameter("DialogModalResult", ref DialogResult);
                        int modal = Convert.ToInt32(DialogResult);
                    }
                    else
                    {
                        EMessageBox.ShowError(null, QuariLio.EData.Properties.Resources.LoginFailed, QuariLio.EData.Properties.Resources.DataPortalError);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the block above, including one from the started web view
                    // action, is shown as a login failure followed by the exception message.
                    EMessageBox.ShowError(null, string.Concat(QuariLio.EData.Properties.Resources.LoginFailed, " ", ex.Message), QuariLio.EData.Properties.Resources.DataPortalError);
                    return true;
                }


                return true;
            }  
            return true;
        }
        /// <summary>
        /// Returns the function's FUNC_CODE, or an empty string when the id cannot be resolved,
        /// throws, or names an object that is not a Function.
        /// </summary>
        private string getCodeLetter(string sObjectId)
        {
            string funexid = "";
            Function fobj = null;
            try
            {
                fobj = StorableObject.FromStringIdentifier(sObjectId) as Function;
            }
            catch (Exception)
            {
            }
            if (fobj != null)
            {
                funexid = fobj.Properties.FUNC_CODE;
            }
            return funexid;
        }

        public void GetActionProperties(ref Quadato.DorvaLix.ApplicationFramework.ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            // The action is registered under this name with ordinal 20.
            Name = "StartEDataPartSelection";
            Ordinal = 20;
            return true;
        }
    }
}
