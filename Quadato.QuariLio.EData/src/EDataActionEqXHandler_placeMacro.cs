/*
 * Inserts a macro from the data portal into the page being edited. Execute reads the Link
 * parameter and checks that an editable project is open. It then takes the locator, session id,
 * part number and optional variant and representation type from the link's query. It downloads the
 * macro to a temp file under a cancellable progress dialog and hands that file to the insert-macro
 * action; the temp file is removed afterwards either way.
 */
using System;
using System.IO;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.SOA.Utils;
using Quadato.DorvaLix.DataModel;

namespace Quadato.QuariLio.EData
{
    class EDataActionEqXHandler_placeMacro: IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            bool result = true; // assume success
            // Result is set to "1" before any check, and each return statement below returns true,
            // including the ones after an error message box.
            oActionCallingContext.AddParameter("Result", result ? "1" : "0");

            W3.Utils.ActionProxy ap = new W3.Utils.ActionProxy();
            Project pr = ap.getCurrentlyEditedProject();
            if (pr == null)
            {
                EMessageBox.ShowError(null, Properties.Resources.NoPageInGraphicalEditor, Properties.Resources.InsertMacro);
                return true;
            }

            if (pr.IsReadOnly)
            {
                EMessageBox.ShowError(null, Properties.Resources.ProjectReadOnly, Properties.Resources.InsertMacro);
                return true;
            }

            String original_url = string.Empty;
            oActionCallingContext.GetParameter("Link", ref original_url);

            // The Uri constructor throws on an empty or relative Link, so a missing parameter
            // surfaces as an exception rather than a message box.
            UrlQuery query = new UrlQuery(new Uri(original_url), true);
            String item_locator = query.getValue("locator");
            String phpsessid = query.getValue("PHPSESSID");
            string partnr = query.getValue("partnr");
            // These defaults apply when the query has no mvariant or mreptype: variant "0" and
            // function type "-1".
            string variant = "0";
            string mreptype = "-1";
            if (query.contains("mreptype"))
                mreptype = query.getValue("mreptype");
            if (query.contains("mvariant"))
                variant = query.getValue("mvariant");

            // An empty locator, or no registered insert-macro action, ends the call without
            // downloading anything.
            if(item_locator != "") {
                ActionManager actMng = new ActionManager();
                Quadato.DorvaLix.ApplicationFramework.Action prepareAction = actMng.FindAction(DataPortalUtils.Actions.X_DL_INSERT_MACRO_ACTION);
                if (prepareAction != null)
                {
                    EDataPortalProxy test = new EDataPortalProxy(Protocol.createLocatorLink(item_locator, "macro", phpsessid, partnr));
                    test.setPhpSessId(phpsessid);
                    // GetTempFileName creates an empty file and returns its path. The download
                    // writes over it, and the finally block deletes it even when the download
                    // throws or the user cancels.
                    string destination = System.IO.Path.GetTempFileName();
                    try
                    {
                    using (Progress progress = new Progress("SimpleProgress"))
                    {
                        progress.SetTitle(Properties.Resources.DownloadFiles);
                        progress.SetAllowCancel(true);
                        progress.ShowImmediately();

                        try
                        {
                            W3.Utils.PackageItem pkg_item = new W3.Utils.PackageItem();
                            pkg_item.Type = "macro";
                            pkg_item.Locator = item_locator;
                            test.EDataManifestStore.getManifestItem(destination, pkg_item, partnr, progress, false, false);
                        }
                        catch (Exception e)
                        {
                            // Download failures are rethrown as BaseException at Error level,
                            // carrying only the original message.
                            throw new BaseException(e.Message, MessageLevel.Error);
                        }
                        if(!progress.Canceled())
                        {
                            progress.EndPart(true);

                            ActionCallingContext dummy = new ActionCallingContext();
                            // The last three characters, lowercased, select the case; for a
                            // locator ending in ".EMS" that is "ems". Every suffix sets the same
                            // Name, and locators of three characters or fewer get no Name
                            // parameter at all.
                            if (item_locator.Length > 3)
                            {
                                switch (item_locator.Substring(item_locator.Length - 3).ToLower())
                                {
                                    case "ema":
                                    case "ems":
                                        dummy.AddParameter("Name", "XMIaInsertMacro");
                                        break;
                                    default:
                                        dummy.AddParameter("Name", "XMIaInsertMacro");
                                        break;
                                }
                            }
                            dummy.AddParameter("filename", destination);
                            dummy.AddParameter("variant", variant);
                            dummy.AddParameter("MacroFuncType", mreptype);
                            // This runs inside the using and try, so the temp file still exists
                            // while the insert action reads it.
                            prepareAction.Execute(dummy);

                        }
                    }
                    }
                    finally
                    {
                        File.Delete(destination);
                    }
                }
            }

            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "EDataActionEqXHandler_api-placeMacro";
            Ordinal = 20;

            return true;
        }
    }
}
