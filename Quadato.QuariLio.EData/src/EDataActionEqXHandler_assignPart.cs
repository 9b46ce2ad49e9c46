/*
 * Handles the portal's assign-part request for the project being edited. It checks that a writable
 * project is open and that parts selection is allowed on it. It then reads the manifest, part
 * number, optional p8 part number and session id from the Link URL and imports that manifest
 * through EDataPortalProxy. If exactly the requested part arrived and it can be found in the parts
 * database, it finds or creates the matching Article in the project and passes it to the
 * registered assign-part action. Problems are reported with error message boxes.
 */
using System;
using System.Collections.Generic;

using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Devices;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.MasterData;
using Quadato.DorvaLix.ProjectData.Hardware;
using Quadato.SOA.Utils;
using Quadato.DorvaLix.HEServices;

namespace Quadato.QuariLio.EData
{
    class EDataActionEqXHandler_assignPart : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            bool result = true; // assume success
            // Result is added as "1" before any check runs, so every path reports 1. Failures show
            // up only as message boxes and in the return value.
            oActionCallingContext.AddParameter("Result", result ? "1" : "0");

            W3.Utils.ActionProxy ap = new W3.Utils.ActionProxy();
            Project pr = ap.getCurrentlyEditedProject();
            // With no project, or a read-only one, the handler shows an error and still returns
            // true. The parts-selection failures further down return false.
            if (pr == null)
            {
                EMessageBox.ShowError(null, Properties.Resources.NoPageInGraphicalEditor, Properties.Resources.AssignPart);
                return true;
            }

            if (pr.IsReadOnly)
            {
                EMessageBox.ShowError(null, Properties.Resources.ProjectReadOnly, Properties.Resources.AssignPart);
                return true;
            }

            PartsService part_serv = new PartsService();

            String reason = "";
            // A true answer here blocks the assignment. When a reason is given, it is shown after
            // the PlaceDeviceNotPossible text; when it is empty, only the empty reason is shown.
            if (part_serv.IsPartsSelectionOnProject(pr, ref reason))
            {
                if (reason.Length > 0)
                    reason = Properties.Resources.PlaceDeviceNotPossible + "\n" + reason;

                EMessageBox.ShowError(null, reason, Properties.Resources.AssignPart);
                return false;
            }

            String original_url = string.Empty;
            oActionCallingContext.GetParameter("Link", ref original_url);

            // A malformed or relative Link makes the Uri constructor throw before any import
            // starts.
            UrlQuery query = new UrlQuery(new Uri(original_url), true);
            String manifestloc = query.getValue("manifest");
            String partno = "";
            // partnr is optional. Without it partno stays empty, and the part lookup below can
            // only match a part whose number is empty.
            if (query.contains("partnr"))
                partno = query.getValue("partnr");

            String uid = "";
            // PHPSESSID is read without a contains check, unlike partnr and p8partnr.
            String phpsessid = query.getValue("PHPSESSID");

            String p8partno = string.Empty;
            if (query.contains("p8partnr"))
                p8partno = query.getValue("p8partnr");

            EDataPortalProxy prox = new EDataPortalProxy(original_url);
            prox.setPhpSessId(phpsessid);
            W3.Utils.Manifest man = new W3.Utils.Manifest();

            // If the import fails, nothing else happens and the method returns true at the end.
            if (prox.handleImportRequest(prox.EDataManifestStore.getManifestUrl(manifestloc), ref man, p8partno, false, false, false))
            {
                W3.Utils.ReceivedObjects parts = new W3.Utils.ReceivedObjects();
                parts.interpretManifestAsParts(ref man);

                EplAssert asserter = new EplAssert();
                List<W3.Utils.ReceivedPart> all = parts.getAllParts();
                asserter.Assert(all.Count <= 1, "Received more than one part!");

                bool found = false;
                // If several parts matched, the unique id of the last one would be kept. The
                // assert above expects at most one part.
                foreach (var current in all)
                {
                    if (current.PartNr == partno)
                    {
                        found = true;
                        uid = current.UniqueID;
                    }
                }

                asserter.Assert(found, "Correct part was not received.");

                // check part is present

                String search_for = String.IsNullOrEmpty(p8partno) ? partno : p8partno;
                W3.Utils.PartsDatabaseAdapter pd_adapter = new W3.Utils.PartsDatabaseAdapter();
                // The part counts as present when it is found by unique id (this call can also
                // update search_for by reference) or by part number. The error messages run only
                // when both lookups fail.
                if (!pd_adapter.findPartByUniqeId(uid, ref search_for) && !pd_adapter.findPartByPartNr(search_for))
                {
                    reason = "";
                    // If the parts database does not allow selection, its own reason is shown.
                    // Otherwise the generic part-not-found message below is shown.
                    if (!part_serv.IsPartsSelectionOnPartsDatabase(pr, ref reason))
                    {
                        if (reason.Length > 0)
                            reason = Properties.Resources.PlaceDeviceNotPossible + "\n" + reason;

                        EMessageBox.ShowError(null, reason, Properties.Resources.AssignPart);
                        return false;
                    }

                    string more_reasons = Properties.Resources.PlaceDeviceNotPossible + "\n" + Properties.Resources.PartNotFoundInDB;
                    EMessageBox.ShowError(null, more_reasons, Properties.Resources.AssignPart);
                    return false;
                }

                ActionManager actMng = new ActionManager();
                Quadato.DorvaLix.ApplicationFramework.Action prepareAction = actMng.FindAction(DataPortalUtils.Actions.X_DL_ASSIGN_PART_ACTION);
                // If the assign-part action is not registered, the handler does nothing more and
                // returns true.
                if (prepareAction != null)
                {
                    Article dbArt = ap.findArticle(search_for, uid, pr);
                    if (dbArt == null)
                    {
                        // A missing Article is created inside a locking step and a single undo
                        // step. It is locked before LoadFromMasterdata fills it from master data,
                        // and the undo step is closed inside the using block, so the creation can
                        // be undone as one step.
                        using (LockingStep lockStep = new LockingStep())
                        {
                            using (UndoStep undoStep = new UndoManager().CreateUndoStep())
                            {
                                undoStep.SetUndoDescription(Properties.Resources.ImportParts);
                                dbArt = new Article(pr, search_for, "1");
                                dbArt.LockObject();
                                dbArt.LoadFromMasterdata();
                                undoStep.CloseUndo();
                            }
                        }
                    }
                    if (dbArt != null)
                    {
                        StorableObjectContext storableContext = new StorableObjectContext();
                        storableContext.StorableObject = dbArt;
                        // The Article is handed to the assign-part action through a
                        // StorableObjectContext.
                        if (prepareAction.Execute(storableContext))
                        {
                            // Only when a unique id came with the part is it checked again after
                            // the action, to confirm it is now in the database.
                            if (uid.Length > 0)
                            {
                                new EplAssert().Assert(
                                    pd_adapter.findPartByUniqeId(uid, ref search_for),
                                    "uniqueID was not impoerted.");
                            }
                        }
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
            // This name equals DataPortalUtils.Actions.E_DATA_ACTION_EQX_HANDLER_ASSIGN_PART.
            Name = "EDataActionEqXHandler_api-assignPart";
            Ordinal = 20;

            return true;
        }
    }
}
