/*
 * Uploads a local edz file to the service, into an existing collection, a newly created one, or
 * none, and deletes the local file afterwards. Execute first picks the target collection from the
 * context parameters, then branches on the connection type. A local connection sends the whole
 * file in one call. Otherwise the file is streamed into a blob in 4 MiB blocks, and the blob is
 * then imported in a second progress part. The outcome goes back as context parameters: created
 * part and element counts, "UserDefinePropsFailed", "error", and "partialerrors" from the result's
 * translated messages.
 */
using System;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.ApplicationFramework;
using System.IO;
using System.Net.Http;

namespace Quadato.IxmeZo.CPMSWebView
{
    class ESTOCKUploadEdzFileAction : IEplAction
    {
        /// <summary>
        /// Block size for remote uploads: 4 × 1024 × 1024 = 4,194,304 bytes, which is also the most
        /// each read takes.
        /// </summary>
        private const long maxBufferLen = 1024 * 1024 * 4;
     #region IEplAction Members

        public bool Execute(ActionCallingContext ctx)
        {
            if (PlatformHelperService.IsLicensed() == false)
            {
                return false;
            }

            bool abort = false;
            EStockService eStockService = EStockService.Create(RunningContext.Upload);
            string edzFile = "";
            string dataSourceName = "";
            int dataSourceType = -1;
            string error = "";
            string blobName = "";
            string collectionId = "";
            string collectionName = "";
            string language = "";

            // An existing collection comes in as "id;name", the form the get-collections action
            // produces, and only the text before the first ';' is kept as the id.
            ctx.GetParameter("UploadToExistCollection", ref collectionName);
            if (collectionName.Length > 0)
            {
                collectionId = collectionName.Substring(0, collectionName.IndexOf(";"));
            }
            else
            {
                // A new collection is created only when no existing one was named. Double quotes
                // are stripped from the returned id, so "\"abc\"" becomes "abc".
                ctx.GetParameter("UploadToNewCollection", ref collectionName);
                if (collectionName.Length > 0)
                {
                    collectionId = eStockService.CreateNewCollectionAsync(collectionName, ref error);
                    collectionId = collectionId.Replace("\"","");
                }
            }

            ctx.GetParameter("edzFile", ref edzFile);
            ctx.GetParameter("dataSourceName", ref dataSourceName);
            string strDataSourceType = "";
            ctx.GetParameter("dataSourceType", ref strDataSourceType);
            ctx.GetParameter("language", ref language);

            // dataSourceType stays -1 when the parameter is absent; Convert.ToInt32 throws
            // FormatException on non-numeric text.
            if (strDataSourceType.Length > 0)
            {
                dataSourceType = Convert.ToInt32(strDataSourceType);
            }

            ResultInfo resultInfo = new ResultInfo();
            // A missing file skips the whole upload, and with no earlier error the action then
            // returns true.
            if (File.Exists(edzFile))
            {
                Progress progress = null;
                // Once the stream is open, finally closes it and deletes the file, so the local
                // copy is removed whether the upload succeeds, fails or is cancelled.
                FileStream fs = new FileStream(edzFile, FileMode.Open);
                try
                {
                    long lLen = fs.Length;
                    // An empty file or a null service skips everything inside, but the file is
                    // still deleted.
                    if (lLen > 0 && eStockService != null)
                    {

                        // Without a token nothing is uploaded and the count parameters are not
                        // added.
                        AnswerSASToken sasToken = eStockService.GetSASToken(ref error);
                        if (sasToken != null)
                        {
                            progress = new Progress("SimpleProgress");
                            progress.ShowImmediately();
                            progress.SetTitle(Quadato.IxmeZo.CPMSWebView.Properties.Resources.CPMSProgressUpload);
                            progress.SetAllowCancel(true);

                            string uri = "";
                            // Local connections skip the blob and send the whole file content in a
                            // single call.
                            if (eStockService.IsLocalConnection())
                            {
                                byte[] bArray = new byte[lLen];
                                fs.Read(bArray, 0, (int)lLen);
                                eStockService.UploadToEStock(bArray, collectionId, progress, ref resultInfo, true, language);
                                error = resultInfo.ErrorMessage;
                            }
                            else if (eStockService.CreateBlob(sasToken, ref progress, ref blobName, ref uri, ref error))
                            {
                                byte[] bufferArray = new byte[maxBufferLen];
                                long lStep = 0L;
                                progress.BeginPart(50.0, Quadato.IxmeZo.CPMSWebView.Properties.Resources.CPMSProgressUpload);
                                // Ceiling division: a 10 MiB file gives (10 + 4 - 1) / 4 = 3
                                // steps, matching reads of 4, 4 and 2 MiB.
                                long numSteps = (lLen + maxBufferLen - 1) / maxBufferLen;
                                progress.SetNeededSteps((int)numSteps);
                                // lStep grows by the full block size even after a short final
                                // read, so the loop ends once it reaches the file length. A cancel
                                // seen at the top of a pass still sends that pass's block, and the
                                // loop stops afterwards.
                                while (!abort && lStep < lLen)
                                {
                                    abort = progress.Canceled();
                                    progress.Step(1);
                                    int iLen = fs.Read(bufferArray, 0, (int)maxBufferLen);
                                    // Only the first iLen bytes of the reused buffer are sent, so
                                    // leftover bytes from an earlier, longer read are never sent.
                                    ByteArrayContent baContent = new ByteArrayContent(bufferArray, 0, iLen);
                                    string appendError = "";
                                    eStockService.AppendBlock(uri, ref progress, baContent, ref appendError);
                                    if (appendError.Length > 0)
                                    {
                                        // An append error sets abort, which also makes finally
                                        // delete the blob.
                                        error = appendError;
                                        abort = true;
                                    }
                                    lStep += maxBufferLen;
                                }
                                progress.EndPart();
                                // The import half runs only with no cancel and no append error; a
                                // non-empty collection id selects UploadBlobToCollection instead
                                // of UploadBlob.
                                if (!abort)
                                {
                                    progress.BeginPart(50.0, Quadato.IxmeZo.CPMSWebView.Properties.Resources.CPMSProgressUpload);
                                    if (collectionId.Length > 0)
                                    {
                                        eStockService.UploadBlobToCollection(blobName, collectionId, ref progress, ref resultInfo, dataSourceName, dataSourceType, language);
                                        if (resultInfo.UserDefinePropsFailed == true)
                                        {
                                            ctx.AddParameter("UserDefinePropsFailed", "1");
                                        }
                                        error = resultInfo.ErrorMessage;
                                    }
                                    else
                                    {
                                        eStockService.UploadBlob(blobName, ref progress, ref resultInfo, dataSourceName, dataSourceType, language);
                                        error = resultInfo.ErrorMessage;
                                        if (resultInfo.UserDefinePropsFailed == true)
                                        {
                                            ctx.AddParameter("UserDefinePropsFailed", "1");
                                        }
                                    }
                                    progress.EndPart();
                                }
                            }
                            // Counts are added whenever a token was obtained and no exception
                            // occurred, even after a cancel, so they may be 0.
                            ctx.AddParameter("createdParts", resultInfo.createdParts.ToString());
                            ctx.AddParameter("createdElements", resultInfo.createdElements.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    BaseException be = new BaseException( ex.Message, MessageLevel.LL_ERROR);
                    BaseException be1 = new BaseException(Quadato.IxmeZo.CPMSWebView.Properties.Resources.EStockConnectionFailed, MessageLevel.LL_ERROR, be);
                    be1.FixMessage();
                    error = ex.Message;
                    // Setting abort makes finally try to delete the blob.
                    abort = true;
                }
                finally
                {
                    if (progress != null)
                    {
                        progress.Dispose();
                    }
                    fs.Close();
                    if (File.Exists(edzFile))
                    {
                        File.Delete(edzFile);
                    }
                    if (abort)
                    {
                        // blobName keeps its initial value if the failure came before CreateBlob
                        // set it.
                        eStockService.DeleteBlob(blobName);
                    }
                }
            }
            // Error text takes precedence: the action returns false with the error parameter,
            // although count parameters may already have been added.
            if (error.Length > 0)
            {
                ctx.AddParameter("error", error);
                return false;
            }

            if (resultInfo.edzErrorInfoContainer != null)
            {
                if (resultInfo.edzErrorInfoContainer.Errors != null && resultInfo.edzErrorInfoContainer.Errors.Length > 0)
                {
                    string errorInfos = "";
                    // Each translated message is prefixed with a newline, so two errors give
                    // "\nfirst\nsecond".
                    foreach (EdzErrorInfo edzErrorInfo in resultInfo.edzErrorInfoContainer.Errors)
                    {
                        errorInfos += "\n" + edzErrorInfo.TranslatedMessage;
                    }
                    ctx.AddParameter("partialerrors", errorInfos);
                }
            }

            // Also reached after a cancel that left no error text, so a true result alone does not
            // show that the file was imported.
            return true;
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "ESTOCKUploadEdzFileAction";
            Ordinal = 20;
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }
        #endregion
    }
}
