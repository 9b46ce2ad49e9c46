/*
 * Uploads a parts file to the portal and, when asked, opens the results page in the web view. A
 * cancellable progress dialog first makes sure a login exists (part weight 20) and then runs the
 * upload (part weight 80). Failures are shown to the user in message boxes instead of being
 * returned as parameters, and each failure or cancellation returns false.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.SOA.Utils;
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Quadato.QuariLio.EData.Properties;
using ContextParameterBlock = Quadato.DorvaLix.Base.ContextParameterBlock;

namespace Quadato.QuariLio.EData
{
    class EDataUploadFileAction : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            string filename = string.Empty;
            string filetype = string.Empty;
            // "FILEPATH" names the file to upload. "FILETYPE" only decides whether the results
            // page opens afterwards; the upload itself is always sent as JSONPartsList.
            oActionCallingContext.GetParameter("FILEPATH", ref filename);
            oActionCallingContext.GetParameter("FILETYPE", ref filetype);

            bool bFileUploaded = false;

            // An early return inside this block still disposes the progress dialog.
            using (Progress progress = new Progress("SimpleProgress"))
            {
                progress.ShowImmediately();
                progress.SetAllowCancel(true);
                progress.SetTitle(Resources.FileUpload);

                progress.BeginPart(20, Resources.Initalization);

                // Any result other than true triggers a login attempt. A thrown or unsuccessful
                // login shows the LoginFailed text and stops the action.
                if (PortalLogin.loginSuccessful() != true)
                {
                    try
                    {
                        PortalLogin.loginAndUpdateUrl(DataPortalUtils.GetLoginPortalLink());
                    }
                    catch (Exception loginException)
                    {
                        EMessageBox.ShowError(null, QuariLio.EData.Properties.Resources.LoginFailed + ' ' + loginException.Message, QuariLio.EData.Properties.Resources.UpdateViaDataPortal);
                        return false;
                    }

                    if (PortalLogin.loginSuccessful() != true)
                    {
                        EMessageBox.ShowError(null, QuariLio.EData.Properties.Resources.LoginFailed, QuariLio.EData.Properties.Resources.UpdateViaDataPortal);
                        return false;
                    }
                }

                progress.EndPart();

                progress.BeginPart(80, Resources.SendParts);

                // A cancel during the login part stops the action before any upload, and no
                // message is shown.
                if (progress.Canceled())
                {
                    return false;
                }

                if (File.Exists(filename))
                {
                    try
                    {
                        Uploader uploader = new Uploader();
                        // A missing file skips the upload, so bFileUploaded stays false and the
                        // failure message below is shown.
                        if (uploader.uploadFileAsync(filename, Uploader.FileType.JSONPartsList))
                        {
                            bFileUploaded = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // A cancelled web request ends the action quietly with false.
                        if (e is WebException && (((WebException)e).Status == WebExceptionStatus.RequestCanceled))
                        {
                            return false;
                        }

                        // Any other upload error is raised as a BaseException message. Execution
                        // then continues with bFileUploaded still false.
                        new BaseException(e.Message, MessageLevel.LVL_ERROR).FixMessage();
                    }
                }
                
                progress.EndPart();

                // A cancel during the upload part ends the action with false, even if the upload
                // succeeded.
                if (progress.Canceled())
                {
                    return false;
                }
            }

            if (!bFileUploaded)
            {
                // This one message covers a missing file, a false return from the uploader and a
                // non-cancel upload error.
                EMessageBox.ShowError(null, QuariLio.EData.Properties.Resources.FileUploadFiled, QuariLio.EData.Properties.Resources.UpdateViaDataPortal);
                return false;
            }

            // Only the exact value "JSONPARTSTOSHOW" opens the results page.
            if (filetype == "JSONPARTSTOSHOW")
            {
                ActionCallingContext actionCallingContext2 = new ActionCallingContext();
                // The list-local-parts link, with the current session applied, is loaded into the
                // web view through another action. If that fails, the user sees an error, but the
                // action still returns true because the upload succeeded.
                actionCallingContext2.AddParameter("Link", PortalLogin.updateUrl(DataPortalUtils.GetListLocalPartsLink()));
                if (!new CommandLineInterpreter().Execute("EDPWebViewBarLoadPageAction", actionCallingContext2))
                {
                    EMessageBox.ShowError(null, QuariLio.EData.Properties.Resources.CannotOpenPageWithResults, QuariLio.EData.Properties.Resources.UpdateViaDataPortal);
                }
            }
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "EDataUploadFileAction";
            Ordinal = 20;
            return true;
        }
    }
}
