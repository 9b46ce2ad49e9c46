/*
 * Downloads a collection from the service to a file and hands the file path back to the caller,
 * with a cancellable progress dialog shown around the download. Execute reads "Collection",
 * "language" and "Threshold" from the context. A non-empty threshold switches to the update
 * running context and the overload of DownloadPartsPartial that takes it; otherwise the download
 * context is used. Results go back as context parameters: "edzfile" on success, "error" on
 * failure, and "partialerrors" built from the result's headlines. A non-empty "Test" parameter
 * skips all of this and runs Test, which only drives the progress dialog.
 */
using System;
using System.Threading;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.ApplicationFramework;


namespace Quadato.IxmeZo.CPMSWebView
{
    class ESTOCKImportCollectionAction : IEplAction
    {
        #region IEplAction Members

        public bool Execute(ActionCallingContext ctx)
        {
            bool ok = true;
            // The license check comes first, so an unlicensed call returns false even when "Test"
            // is set, and adds no parameters.
            if (PlatformHelperService.IsLicensed() == false)
            {
                return false;
            }

            string test = "";
            string error = "";
            ctx.GetParameter("Test", ref test);
            if (test.Length > 0)
            {
                Test();
                return true;
            }

            // progress stays null unless a collection id is given, so the null checks below and in
            // finally cover the path where no dialog was shown.
            Progress progress = null;
            ResultInfo resultInfo = new ResultInfo();
            try
            {
                string[] parameters = ctx.GetParameters();
                string collectionId = "";
                string threshold = "";
                string language = "";

                ctx.GetParameter("language", ref language);
                ctx.GetParameter("Collection", ref collectionId);
                ctx.GetParameter("Threshold", ref threshold);

                // Example: Threshold "" keeps Download and the call without a threshold. Any
                // non-empty text, such as "5", selects Update and is passed through as a string.
                RunningContext runningContext = RunningContext.Download;
                if (threshold.Length > 0)
                {
                    runningContext = RunningContext.Update;
                }

                EStockService eStockService = EStockService.Create(runningContext);
                // If Create returns null, nothing is downloaded and no error is set, so the action
                // returns true with no edzfile parameter.
                if (eStockService != null)
                {
                    // An empty collection id likewise skips the download and returns true with no
                    // output.
                    if (collectionId != string.Empty)
                    {
                        string colId = collectionId;

                        progress = new Progress("SimpleProgress");
                        progress.ShowImmediately();
                        progress.SetAllowCancel(true);
                        progress.SetTitle(Quadato.IxmeZo.CPMSWebView.Properties.Resources.CPMSProgressDownload);

                        if (threshold.Length == 0)
                        {
                            // The download fills resultInfo by reference. Its ErrorMessage
                            // replaces the local error even when the user cancels, and a path is
                            // reported only if the run was not cancelled and the path is
                            // non-empty.
                            string edzFile = eStockService.DownloadPartsPartial(colId, ref progress, ref resultInfo, language);
                            error = resultInfo.ErrorMessage;
                            if (!progress.Canceled())
                            {
                                if (edzFile.Length > 0)
                                {
                                    ctx.AddParameter("edzfile", edzFile);

                                }
                            }
                            else
                            {
                                // Cancelling gives false, but no "error" parameter unless
                                // ErrorMessage was set.
                                ok = false;
                            }
                        }
                        else
                        {
                            string edzFile = eStockService.DownloadPartsPartial(colId, threshold, ref progress, ref resultInfo,  language);
                            error = resultInfo.ErrorMessage;
                            if (!progress.Canceled())
                            {
                                if (edzFile.Length > 0)
                                {
                                    ctx.AddParameter("edzfile", edzFile);
                                }
                            }
                            else
                            {
                                ok = false;
                            }
                        }
                    }
                    
                    if (progress != null)
                    {
                        progress.EndPart();
                    }
                }
            }
            catch (Exception ex)
            {
                BaseException be = new BaseException(ex.Message, MessageLevel.LL_ERROR);
                BaseException be1 = new BaseException(Quadato.IxmeZo.CPMSWebView.Properties.Resources.EStockConnectionFailed, MessageLevel.LL_ERROR, be);
                be1.FixMessage();
                error = ex.Message;
            }
            finally
            {
                // Dispose runs on both the normal and the failed path, after EndPart on the normal
                // one.
                if (progress != null)
                {
                    progress.Dispose();
                }
            }
            // Error text takes precedence over cancellation and partial errors: the action returns
            // false with only the error parameter added.
            if (error.Length > 0)
            {
                ctx.AddParameter("error", error);
                return false;
            }

            if (resultInfo.edzErrorInfoContainer != null)
            {
                // Example: headlines "A" and "B" give "\nA\nB", because every entry, the first
                // included, is prefixed with a newline.
                if (resultInfo.edzErrorInfoContainer.HeadLines != null && resultInfo.edzErrorInfoContainer.HeadLines.Length > 0)
                {
                    string errorInfos = "";
                    foreach (string edzErrorInfo in resultInfo.edzErrorInfoContainer.HeadLines)
                    {
                        errorInfos += "\n" + edzErrorInfo;
                    }
                    ctx.AddParameter("partialerrors", errorInfos);
                }
            }

            return ok;
        }


        /// <summary>
        /// Sets 50 needed steps and advances 5 per pass for 10 passes, so an uncancelled run
        /// reaches exactly 50. A cancel stops the loop before the sleep.
        /// </summary>
        public void SubProgress(ref Progress progress)
        {

            int i = 0;

            progress.SetNeededSteps(50);

            for (i = 0; i < 10; i++)
            {

                progress.Step(5);
                if (progress.Canceled()) break;
                Thread.Sleep(100); // wait a while to make the time of a step a little bit longer

            }
        }
 
        /// <summary>
        /// Two parts of 50 percent each: the first is driven by SubProgress, the second by 50
        /// single steps. Each loop ends early on cancel, and an uncancelled run lasts about 6
        /// seconds (10 × 100 ms + 50 × 100 ms).
        /// </summary>
        public void Test()
        {
            Progress progress = new Progress("SimpleProgress");
                progress.ShowImmediately();
                progress.SetTitle(Quadato.IxmeZo.CPMSWebView.Properties.Resources.CPMSProgressDownload);
 
                progress.SetAllowCancel(true);
                   //  BeginPart with rough percentage
                progress.BeginPart(50.0, Quadato.IxmeZo.CPMSWebView.Properties.Resources.CPMSProgressDownload);
 

                SubProgress(ref progress);
                
                // end of the part
                progress.EndPart();
 
                //  BeginPart with rough percentage
                progress.BeginPart(50.0, Quadato.IxmeZo.CPMSWebView.Properties.Resources.CPMSProgressDownload);
 
                    progress.SetNeededSteps(50);
 
                for (int i = 0; i < 50; i++)
                {
                 
                        // increase the actual step by one
                        progress.Step(1);
                        
                        //  is the user pressing a cancel button?
                        if (progress.Canceled())
                            break;
 
                        // wait a while to make the time of a step a little bit longer
                        Thread.Sleep(100);
                   }
                                
                progress.EndPart();
 
                progress.Dispose();
        }
        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "ESTOCKImportCollectionAction";
            Ordinal = 20;
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        #endregion
    }
}
