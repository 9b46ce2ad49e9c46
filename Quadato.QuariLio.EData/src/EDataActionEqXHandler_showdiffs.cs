/*
 * Shows how a locally stored part differs from the portal's version. Execute reads the manifest
 * link, session id and part numbers from the Link query. It downloads the manifest and the
 * part-describing XML files it lists into a fresh temp directory, runs the local comparison action
 * on them, and passes the resulting JSON to the web view as a script call. A progress dialog in
 * four parts weighted 20, 20, 40 and 20 tracks the steps. Cancellation, a checksum failure, a
 * failed action or a missing result file removes the temp directory and returns false.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.E3D;
using Quadato.DorvaLix.DataModel.Electrical;
using Quadato.DorvaLix.DataModel.EObjectHandling;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.SOA.Utils;
using LorroVo.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Web;
using System.Windows.Forms;
using TimeZoneInfo = System.TimeZoneInfo;

namespace Quadato.QuariLio.EData
{
    class EDataActionEqXHandler_showdiffs : IEplAction
    {
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            bool bActionResult = true;

            // Result is recorded as "1" here and is not changed on the false returns below.
            oActionCallingContext.AddParameter("Result", bActionResult ? "1" : "0");

            string url = string.Empty;

            oActionCallingContext.GetParameter("Link", ref url);

            UrlQuery urlQuery = new UrlQuery(new Uri(url), true);

            string downloadlink = urlQuery.getValue("manifest");
            string phpsessid = urlQuery.getValue("PHPSESSID");
            string partnrItem = urlQuery.getValue("partnr");
            string p8partnrItem = p8partnrItem = urlQuery.getValue("p8partnr");

            using (Progress progress = new Progress("SimpleProgress"))
            {
                progress.SetTitle(QuariLio.EData.Properties.Resources.ShowDifferences);

                progress.SetAllowCancel(true);
                progress.ShowImmediately();

                //get the comparison file into a temporarity directory
                progress.BeginPart(20, QuariLio.EData.Properties.Resources.DownloadFiles);

                EDataPortalProxy portalproxy = new EDataPortalProxy(url);
                portalproxy.setPhpSessId(phpsessid);

                // The manifest value from the query is turned into a store URL and then passed
                // through the login URL update before it is downloaded.
                string updateurl = PortalLogin.updateUrl(portalproxy.EDataManifestStore.getManifestUrl(downloadlink));

                // All downloaded files and the comparison result share this one directory, so one
                // recursive delete cleans up on each false return and on success.
                string temppathDir = TempFile.getTempDir(string.Format("cmp_dir_"));
                string manifestFileName = Path.Combine(temppathDir, "manifest.xml");
                string xpamCompResultFileName = Path.Combine(temppathDir, "cmp_result.json");

                string eDataPFileIn = string.Empty;

                Web.downloadFile(new Uri(updateurl), manifestFileName, progress);

                progress.EndPart();

                if (progress.Canceled())
                {
                    DeleteDirectorySilent(temppathDir);
                    return false;
                }

                progress.BeginPart(20, QuariLio.EData.Properties.Resources.DownloadFiles);

                // The portal can answer with an XML message instead of a manifest; in that case
                // the action stops with an exception instead of loading it.
                XmlMessage xmlmessage = new XmlMessage(manifestFileName, true, url);

                if (xmlmessage.HasMessage)
                {
                    throw new BaseException(xmlmessage.Message, MessageLevel.LVL_ERROR);
                }

                Manifest manifest = new Manifest();

                ExceptionCollector collector = new ExceptionCollector("PartCompare");

                // After loading, only items of type partxml whose locator ends with part.xml,
                // construction.xml or connectionpoints.xml are downloaded for the comparison.
                manifest.loadManifest(portalproxy.EDataManifestStore, manifestFileName, collector, progress);

                //these file formats have to be present if we want to show the difference with the major software packages
                IEnumerable<PackageItem> regexxPamComparison = from item in manifest.getAllFiles()
                                                               where item.Type == ("partxml") && (item.Locator.EndsWith("part.xml") || item.Locator.EndsWith("construction.xml") || item.Locator.EndsWith("connectionpoints.xml"))
                                                               select item;

                // With this security setting on, each file's checksum is checked during download,
                // and a mismatch aborts the whole comparison with a message naming the locator.
                bool verifyChecksum = new Settings().GetBoolSetting(SettingsPaths.SETTING_SECURITY_VERIFYCHECKSUM);

                foreach (PackageItem item in regexxPamComparison)
                {
                    try
                    {
                        // Files are stored flat in the temp directory under a file-safe form of
                        // their locator.
                        string EDPFileIn = temppathDir + "\\" + Web.fileify(item.Locator);

                        portalproxy.EDataManifestStore.getManifestItem(EDPFileIn, item, partnrItem, progress, verifyChecksum, false);

                        if (verifyChecksum && item.ChecksumError)
                        {
                            DeleteDirectorySilent(temppathDir);
                            EMessageBox.ShowError(null, string.Format(QuariLio.EData.Properties.Resources.PartCompareChecksumFailed, item.Locator), QuariLio.EData.Properties.Resources.ShowDifferences);
                            return false;
                        }

                        //this file is necessary to identify the latest part.xml
                        if (item.Locator.EndsWith("part.xml"))
                        {
                            // A later match overwrites an earlier one, so the last listed part.xml
                            // is compared. If none matches, EDPFileIn is passed as an empty
                            // string.
                            eDataPFileIn = EDPFileIn;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any download error, including one already typed as BaseException, is
                        // rethrown as a new BaseException carrying only the message.
                        throw new BaseException(ex.Message, MessageLevel.LVL_ERROR);
                    }
                }

                progress.EndPart();

                //compare local data with downloaded data
                progress.BeginPart(40, QuariLio.EData.Properties.Resources.PartCompare);

                // The comparison action reads the part file, the manifest and the temp directory,
                // and it writes its JSON result to EDPFileOut. P8PartNr comes from the p8partnr
                // query value.
                ActionCallingContext callingContext = new ActionCallingContext();
                callingContext.AddParameter("EDPFileIn", eDataPFileIn);
                callingContext.AddParameter("EDPFileOut", xpamCompResultFileName);
                callingContext.AddParameter("EDPManifestIn", manifestFileName);
                callingContext.AddParameter("EDPTempFilesDir", temppathDir);
                callingContext.AddParameter("P8PartNr", p8partnrItem);

                if (!new CommandLineInterpreter().Execute("XPamCompareLocalWithEDPDataAction", callingContext))
                {
                    DeleteDirectorySilent(temppathDir);
                    EMessageBox.ShowError(null, QuariLio.EData.Properties.Resources.PartCompareActionFailed, QuariLio.EData.Properties.Resources.ShowDifferences);
                    return false;
                }

                progress.EndPart();

                progress.BeginPart(20, QuariLio.EData.Properties.Resources.FileUpload);

                if (progress.Canceled())
                {
                    DeleteDirectorySilent(temppathDir);
                    return false;
                }

                // A true return from the action is not taken as proof of output, so the result
                // file is checked separately.
                if (!File.Exists(xpamCompResultFileName))
                {
                    DeleteDirectorySilent(temppathDir);
                    EMessageBox.ShowError(null, QuariLio.EData.Properties.Resources.CannotFindFileWithResults, QuariLio.EData.Properties.Resources.ShowDifferences);
                    return false;
                }

                UrlQuery urlQuery_result = new UrlQuery(new Uri(url), false);

                string partNrString = urlQuery_result.getValue("partnr");

                string jscode = string.Format("showPartComparsion(JSON.stringify({0}), '{1}');", File.ReadAllText(xpamCompResultFileName), HttpUtility.JavaScriptStringEncode(partNrString));

                callingContext = new ActionCallingContext();
                callingContext.AddParameter("JSCODE", jscode);

                // The script reaches the web view bar through this action; if the action fails, a
                // message is shown and the method returns false.
                if (!new CommandLineInterpreter().Execute("EDPWebViewBarCallJSAction", callingContext))
                {
                    DeleteDirectorySilent(temppathDir);
                    EMessageBox.ShowError(null, QuariLio.EData.Properties.Resources.CannotShowDifferences, QuariLio.EData.Properties.Resources.ShowDifferences);
                    return false;
                }

                DeleteDirectorySilent(temppathDir);
            }
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }

        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            //anything in addition will become parameter value eg. api-showdiffs?pn=10
            Name = "EDataActionEqXHandler_api-showdiffs";
            Ordinal = 20; // Default value
            return true;
        }

        /// <summary>
        /// Deletes the directory recursively and swallows every exception, so cleanup never
        /// replaces the result being returned.
        /// </summary>
        private void DeleteDirectorySilent(string strDirectoryPath)
        {
            try
            {
                Directory.Delete(strDirectoryPath, true);
            }
            catch { }
        }

    }
}
