/*
 * Builds a checksum list of the parts available locally in a fixed temporary zip, uploads it to
 * the portal, and then stores the data version taken from the calling link. The "EDPUtilityAction"
 * helper is called twice through CommandLineInterpreter: first to create the list, and after a
 * successful upload to set the version. A cancellable progress dialog in two equal parts covers
 * list creation and the upload. The Result parameter reports cancellation.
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
using System.IO;
using System.Web;
using System.Windows.Forms;

namespace Quadato.QuariLio.EData
{
    /// <summary>
    /// Action-Klasse, die von EPLAN aufgerufen wird.
    /// Dateiname der EPLAN-Action-Klasse = IEplAction
    /// </summary>
    class EDataActionEqXHandler_startlocalpartcheck : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            bool bActionResult = false;

            //get the list localy available parts
            string strPartsList = "";
            // The file name is fixed inside the user's temp folder. A leftover from an earlier run
            // is deleted first, so the existence check after list creation can only find a file
            // written by this run.
            strPartsList = System.IO.Path.GetTempPath() + "EPLAN_EDP_ldvTemp.zip";

            if (System.IO.File.Exists(strPartsList))
            {
                System.IO.File.Delete(strPartsList);
            }

            bool bFileUploaded = false;

            using (Progress progress = new Progress("SimpleProgress"))
            {
                progress.SetTitle(QuariLio.EData.Properties.Resources.CollectParts);
                progress.ShowImmediately();
                progress.SetAllowCancel(true);
                // The first part of weight 50 covers list creation, and the second part of weight
                // 50 covers the upload.
                progress.BeginPart(50, "");

                ActionCallingContext callingContext = new ActionCallingContext();
                callingContext.AddParameter("action", "CreateChecksumList");
                callingContext.AddParameter("filename", strPartsList);

                // The helper writes the zip to the path given as "filename". Its return value is
                // not used, so success is judged only by whether the file exists afterwards.
                new CommandLineInterpreter().Execute("EDPUtilityAction", callingContext);

                progress.EndPart();

                //do upload
                progress.BeginPart(50, QuariLio.EData.Properties.Resources.SendParts);

                // If the user cancels during list creation, the upload is skipped and
                // bFileUploaded stays false.
                if (!progress.Canceled())
                {
                    if (File.Exists(strPartsList))
                    {
                        Uploader uploader = new Uploader();

                        // Only a true return marks the upload as done. A false return leaves the
                        // data version unset.
                        if (uploader.uploadFileAsync(strPartsList, Uploader.FileType.ZIPXMLPartsList))
                        {
                            bFileUploaded = true;
                        }
                    }
                }

                progress.EndPart();

                // Here bActionResult means "cancelled", so a cancelled run reports Result "1" and
                // a completed run reports "0".
                bActionResult = progress.Canceled();
            }

            // The version is stored only after a successful upload that was not cancelled.
            if (bFileUploaded && !bActionResult)
            {
                string url = "";

                oActionCallingContext.GetParameter("Link", ref url);

                string edpDataVersion = HttpUtility.ParseQueryString(new Uri(url).Query).Get(Protocol.LocalDataportalVersionParameter);

                // If the link has no version parameter, the update is skipped and the action still
                // returns true.
                if (edpDataVersion != null)
                {
                    ActionCallingContext callingContext = new ActionCallingContext();
                    callingContext.AddParameter("action", "SetEdpDataVersion");
                    callingContext.AddParameter("EdpDataVersion", edpDataVersion);

                    new CommandLineInterpreter().Execute("EDPUtilityAction", callingContext);
                }
            }

            oActionCallingContext.AddParameter("Result", bActionResult ? "1" : "0");

            // Every path that reaches this line returns true. The outcome is carried only in the
            // Result parameter.
            return true;
        }

        //anything in addition will become parameter value eg. api-startlocalpartcheck?version=1234
        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "EDataActionEqXHandler_api-startlocalpartcheck";
            Ordinal = 20; // Default value
            return true;
        }
    }
}
