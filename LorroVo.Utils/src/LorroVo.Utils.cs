/*
 * Wraps the host project, selection, action and parts-database calls used by the download feature,
 * and drives the storing of manifest packages. storePart picks every package or the one whose key
 * matches the part number. storePackage walks that package's items. storePackageItem filters each
 * item by its optional flag and type, asks before overwriting, downloads it through the given
 * ManifestStore, and patches and collects part XML files. Errors from all of this go to one
 * ExceptionCollector shown at the end of storePart. Overwrite answers live in the instance, so a
 * to-all answer holds for later files handled by the same ActionProxy.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Xml;
using System.IO;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.HEServices;
using Quadato.DorvaLix.MasterData;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.SOA.Utils;
using LorroVo.Utils.Properties;
using System.Windows.Forms;
using System.Security.Cryptography;
using WinForms = System.Windows.Forms;

namespace LorroVo.Utils
{
    public class ActionProxy
    {
        /// <summary>
        /// Turns off default project locking and returns the first open project, or null when none
        /// is open.
        /// </summary>
        public Project getOpenProject()
        {
            var pMgr = new ProjectManager();
            pMgr.LockProjectByDefault = false;
            var openProjs = pMgr.OpenProjects;
            if (openProjs.Length == 0)
                return null;
            return openProjs[0];
        }

        /// <summary>
        /// Uses the first selected page or, when no page is selected, the first opened page.
        /// Returns the integer value of its macro representation type as a string, or an empty
        /// string when there is no such page.
        /// </summary>
        public string MacroRepresentationType()
        {
            var pgSelected = default(Page);
            var sels = new SelectionSet();
            // Project and selection locking are switched off before the selection is read.
            if (sels != null) { sels.LockProjectByDefault = false; sels.LockSelectionByDefault = false; }
            String mrp = string.Empty;
            if (sels.IsPageSelected)
            {
                pgSelected = sels?.GetSelectedPages()?.FirstOrDefault();
            }
            else
            {
                pgSelected = sels?.OpenedPages?.FirstOrDefault();
            }

            if (pgSelected != null)
            {
                mrp = ((int)pgSelected.MacroRepresentationType).ToString();
            }
            return mrp;
        }

        /// <summary>
        /// Returns the project of the object currently being edited, or null when nothing is being
        /// edited.
        /// </summary>
        public Project getCurrentlyEditedProject()
        {
            Project proj = null;
            var sels = new SelectionSet();
            if (sels != null)
            {
                sels.LockProjectByDefault = false; sels.LockSelectionByDefault = false;
                StorableObject editedObject = sels.CurrentlyEdited;
                if (editedObject != null)
                {
                    proj = editedObject.Project;
                }
            }

            return proj;
        }

        /// <summary>
        /// Used by importDXF to look up the host's "import" action.
        /// </summary>
        ActionManager mAM = new ActionManager();
        /// <summary>
        /// Holds a YesToAll or NoToAll answer once given; askToOverwrite then stops prompting.
        /// </summary>
        private EnumDecisionReturn m_LastOverwriteFileDecision;
        /// <summary>
        /// Yes/No answers per file name, created on the first prompt.
        /// </summary>
        private Dictionary<string, EnumDecisionReturn> m_dictFileToDecision;

        public ActionProxy()
        {
        }

        /// <summary>
        /// A unique-id match returns at once. A part-number match is only remembered, so without a
        /// unique-id match the last article with that part number is returned. Returns null when
        /// nothing matches or when the scan throws.
        /// </summary>
        public Article findArticle(string sArt, string sUniqeId, Project oProject)
        {
            try
            {
                Article foundArticle = null;
                foreach (Article ar in oProject.Articles)
                {
                    if (ar.PartNr == sArt)
                    {
                        foundArticle = ar; // this will be returned if an uniqueId is not found
                    }
                    var uniqueIdChild = ar.Properties.ARTICLE_UNIQUEID;
                    if (!uniqueIdChild.IsEmpty)
                    {
                        if (uniqueIdChild == sUniqeId)
                        {
                            return ar;
                        }
                    }
                }
                return foundArticle;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Download the complete package and call the error log.
        /// </summary>
        public void storePart(ManifestStore ms, Progress prgr, String partNumber, Manifest manifest, int numFilesToDownload, bool optionalMode, PartXmlCollector importCollector, bool asyncDownloadImport)
        {
            int numFilesDownloaded = 0;
            var ec = new ExceptionCollector(Resources.DownloadAndIntegrateFiles);
            var downloadMsgPart = asyncDownloadImport ? Resources.IntegrateFiles : Resources.DownloadFiles;

            // A part number of "" or "-" means every package in the manifest is stored.
            bool downloadAll = (partNumber == String.Empty || partNumber == "-" );
            var packages = manifest.ManifestPackages;

            // When this setting is on (it is off by default), items are first downloaded to temp
            // files and checked before they reach their targets.
            bool verifyChecksum = SettingsAdapter.GetBoolSetting("USER.QuariLio.EData.Security.VerifyChecksum", false);

            // force download all
            if (downloadAll)
            {
                foreach (Package part in packages)
                {
                    // Each package gets an equal share of 100 percent; with 4 packages every
                    // ProgressPart covers 25.
                    var progressPercent = (double)100; progressPercent /= packages.Count;
                    using (new ProgressPart(prgr, progressPercent, downloadMsgPart, false))
                    {
                        if (!prgr.Canceled())
                            numFilesDownloaded += storePackage(ms, prgr, part, optionalMode, ec, importCollector, verifyChecksum, asyncDownloadImport);
                    }
                }
            }
            else // download only requested part
            {
                bool partFound = false;
                foreach (Package part in packages)
                {
                    var progressPercent = (double)100; progressPercent /= packages.Count;
                    using (new ProgressPart(prgr, progressPercent, downloadMsgPart, false))
                    {
                        // Only the first package whose key equals the part number is stored, and
                        // the loop stops there.
                        if (part.Key == partNumber)
                        {
                            numFilesDownloaded += storePackage(ms, prgr, part, optionalMode, ec, importCollector, verifyChecksum, asyncDownloadImport);
                            partFound = true;
                            break;
                        }
                    }
                }

                if (!partFound)
                {
                    EMessageBox.ShowWarning(null,
                        string.Format(Resources.ManifestContainsNotPartXEM, partNumber), Resources.ErrorTitle);
                }
            }

            // Errors collected from all packages are shown together in one box after the work is
            // done.
            if (ec.count() > 0)
            {
                ec.showMessageBox();
            }
        }

        /// <summary>
        /// Download all files belonging to one part (into temporary files) and collects the partxmls for optional later import into master data
        /// </summary>
        /// <param name="partPackage">Package to be downloaded</param>
        /// <param name="optionalMode">Only download files with Optional=true if this param is true</param>
        /// <param name="ec">Error collection</param>
        /// <param name="importCollector">collects partxmls to later be imported into master data</param>
        private int storePackage(ManifestStore ms, Progress prgr, Package partPackage, bool optionalMode, ExceptionCollector ec, PartXmlCollector importCollector, bool verifyChecksum, bool asyncDownloadImport)
        {
            // Returns the number of files downloaded for this package, or 0 when it was rejected
            // for a checksum failure.
            var packageKey = partPackage.Key;
            int numFilesDownloaded = 0;

            try
            {
                var pckgItems = partPackage.Items;
                // Part XML paths are gathered here and passed to importCollector only after the
                // whole package has been processed. A package rejected for a failed checksum in
                // non-async mode therefore contributes none.
                var localCollector = new PartXmlCollector();
                bool checksumFailed = false;

                foreach (PackageItem item in pckgItems)
                {
                    var progressPercent = (double)100; progressPercent /= pckgItems.Count;
                    var downloadMsgPart = asyncDownloadImport ? Resources.IntegrateFiles : Resources.DownloadFiles;
                    using (new ProgressPart(prgr, progressPercent, downloadMsgPart, false))
                    {
                        // Items with an empty locator are skipped, and so is any work after the
                        // user cancels.
                        if (item.Locator != "" && !prgr.Canceled())
                        {
                            int nDownloadedFiles = storePackageItem(ms, prgr, item, packageKey, optionalMode, ec, localCollector, verifyChecksum, asyncDownloadImport);
                            // The first item with a checksum error ends the loop, so later items
                            // are not downloaded. The error names the package key and the item
                            // locator.
                            if( verifyChecksum && item.ChecksumError )
                            {
                                checksumFailed = true;
                                var baseException = new BaseException(String.Format(Resources.ChecksumFailed, partPackage.Key, item.Locator), MessageLevel.Error);
                                baseException.FixMessage();
                                ec.add("", baseException);
                                break;
                            }
                            numFilesDownloaded += nDownloadedFiles;
                        }


                    }
                }

                 // move the files from their temp location to the target location
                if ( verifyChecksum && !asyncDownloadImport)
                {
                    // Only the verified, non-async mode moves temp downloads here. On a checksum
                    // failure every item's downloaded file is deleted and the package counts 0.
                    // Otherwise each item is copied to its target and its temp file removed.
                    if( checksumFailed )
                    {
                        // delete all really downloaded files
                        foreach( PackageItem item in pckgItems )
                        {
                            item.deleteDownloadedFile();
                        }

                        return 0;
                    }

                    foreach( PackageItem item in pckgItems )
                    {
                        item.copyToTargetLocation( );
                        item.deleteDownloadedFile();
                    }
                }

                foreach (var xmlfile in localCollector.getFileList())
                {
                    importCollector.addPartXml(xmlfile);
                }
            }
            catch (Exception exc)
            {
                // An exception ends the package and is recorded under its key. The count reached
                // so far is still returned.
                var baseException = new BaseException(exc.Message, MessageLevel.Error);
                baseException.FixMessage();
                ec.add(packageKey, baseException);
            }
            return numFilesDownloaded;
        }

        /// <summary>
        /// Handles one item and returns 1 when it downloaded a file, else 0.
        /// </summary>
        private int storePackageItem(ManifestStore ms, Progress prgr, PackageItem pi, string partnr, bool optinalMode, ExceptionCollector ec, PartXmlCollector importCollector, bool verifyChecksum, bool asyncDownloadImport)
        {
            int numFilesDownloaded = 0;
            if (!prgr.Canceled())
            {
                // Mandatory items are always handled, optional items only when optinalMode is
                // true. For example, Optional=true with optinalMode=false returns 0.
                bool st = optinalMode;
                if (!pi.Optional)
                    st = true;
                if (!st)
                {
                    return 0;
                }

                // Only these eight item types are handled; any other type returns 0 with no
                // download.
                if (pi.Type != "partxml" &&
                    pi.Type != "gmacro" &&
                    pi.Type != "picture" &&
                    pi.Type != "macro" &&
                    pi.Type != "document" &&
                    pi.Type != "project" &&
                    pi.Type != "macro3d" &&
                    pi.Type != "contour")
                {
                    return 0;
                }

                string asyncDownloadImportMsg = asyncDownloadImport ? string.Format(Resources.IntegrateFileX, pi.Locator) : string.Format(Resources.DownloadingFileX, pi.Locator);

                try
                {
                    prgr.SetActionText( asyncDownloadImportMsg );
                    bool overwriteFile = false;

                    // download in case the current version does not match
                    if (pi.getFileState(true) != PackageItem.FileState.LocalFileExistEqual)
                    {
                        // Reached only when the local file is not LocalFileExistEqual. Part XML
                        // targets are overwritten without asking; other types prompt when their
                        // target already exists.
                        overwriteFile = true;
                        if (pi.Type != "partxml" && File.Exists(pi.TargetFilePath))
                        {
                            overwriteFile = askToOverwrite(pi.getTargetFilePath(false));
                        }

                        if (overwriteFile)
                        {
                            // With checksum checking, the item goes to a new temp file named after
                            // its type; otherwise it goes straight to its target path.
                            var filepath = verifyChecksum ? TempFile.getTempFile("eic.data." + pi.Type + ".", "dat") : pi.TargetFilePath;
                            ms.getManifestItem(filepath, pi, partnr, prgr, verifyChecksum, asyncDownloadImport);

                            // Not counted; the caller reads the item's ChecksumError flag and
                            // stops the package.
                            if( verifyChecksum && pi.ChecksumError )
                            {
                                return 0;
                            }
                            numFilesDownloaded++;
                        }
                    }

                    // Part XML is read from the downloaded file if it exists, else from the
                    // target, and must pass the XML check. A failing check throws and is collected
                    // as this item's error.
                    if (pi.Type == "partxml")
                    {
                        var xmlFile = File.Exists(pi.DownloadedFilePath) ? pi.DownloadedFilePath : pi.TargetFilePath;
                        var xmlFileVerify = new XmlMessage(xmlFile, true, pi.Locator);
                        if (!xmlFileVerify.HasMessage)
                        {
                            if (!string.IsNullOrEmpty(pi.P8PartNr))
                            {
                                XmlDocument xmlDoc = new XmlDocument();
                                xmlDoc.Load(xmlFile);
                                // The part number attribute is replaced by the item's P8PartNr.
                                // The file name gets "___" plus the fileified number inserted 9
                                // characters before the end of the path. For example, a
                                // 20-character path gets the insert at index 11, and a path
                                // shorter than 9 characters gets it at index 0.
                                XmlNode part = xmlDoc.SelectSingleNode("//partsmanagement/part");
                                if (part != null && part.Attributes["P_ARTICLE_PARTNR"] != null)
                                {
                                    part.Attributes["P_ARTICLE_PARTNR"].Value = pi.P8PartNr;
                                    // In checksum or async mode the modified XML is saved back
                                    // over the downloaded file, and only the target-based name is
                                    // recorded. Otherwise the document is saved under the new name
                                    // derived from the file it was read from.
                                    if ((verifyChecksum | asyncDownloadImport == true) && File.Exists(pi.DownloadedFilePath))
                                    {
                                        pi.ModifiedPartXmlFilePath = pi.TargetFilePath.Insert(pi.TargetFilePath.Length - 9 >= 0 ? pi.TargetFilePath.Length - 9 : 0, "___" + Web.fileify(pi.P8PartNr));
                                    }
                                    else
                                    {
                                        xmlFile = xmlFile.Insert(xmlFile.Length - 9 >= 0 ? xmlFile.Length - 9 : 0, "___" + Web.fileify(pi.P8PartNr));
                                        pi.ModifiedPartXmlFilePath = xmlFile;
                                    }
                                    xmlDoc.Save(xmlFile);

                                    // clear uniqueid if partnr doesn't match
                                    if ( part.Attributes["P_ARTICLE_UNIQUEID"] != null)
                                    {
                                        // Runs only when the part node carries a unique id
                                        // attribute; the id and the new part number are passed to
                                        // the parts database.
                                        PartsDatabaseAdapter pdbUtils = new PartsDatabaseAdapter();
                                        pdbUtils.clearUniqueIdIfNotMatchPartNr(part.Attributes["P_ARTICLE_UNIQUEID"].Value, pi.P8PartNr);
                                    }
                                }
                            }
                            // A modified copy, when one was made, is imported instead of the
                            // target file.
                            importCollector.addPartXml(string.IsNullOrEmpty(pi.ModifiedPartXmlFilePath) ? pi.TargetFilePath : pi.ModifiedPartXmlFilePath);
                        }
                        else
                        {
                            throw new BaseException(xmlFileVerify.Message, MessageLevel.Error);
                        }
                    }

                    // move file to target location
                    if (overwriteFile & asyncDownloadImport)
                    {
                        // In async mode each downloaded item is copied to its target here, one
                        // item at a time.
                        pi.copyToTargetLocation();
                    }

                }
                catch (Exception ex)
                {
                    // The error is filed under the item's progress message. A file counted before
                    // the failure still counts.
                    ec.add(asyncDownloadImportMsg, ex);
                }
            }
            // Pumps pending window messages between items so the UI keeps responding during long
            // loops.
            System.Windows.Forms.Application.DoEvents();
            return numFilesDownloaded;
        }


        /// <summary>
        /// Import collected partxmls into master data
        /// </summary>
        /// <param name="importCollector">Collected partxmls</param>
        /// <param name="importMode">Kind of import (see SDK)</param>
        public void importCollectedPartXml(PartXmlCollector importCollector, MDPartsManagement.ImportMode importMode, String strFieldMapping, Progress prg)
        {
            var files = importCollector.getFileList();
            foreach (String partxmlfile in files)
            {
                // Each file gets an equal share of the progress range.
                var progressPercent = (double)100; progressPercent /= files.Count;
                MDPartsManagement md = new MDPartsManagement();
                using (new ProgressPart(prg, progressPercent, Resources.ImportPart, false))
                {
                    // Every file is imported with unique-id identification and the given field
                    // mapping.
                    md.ImportParts(partxmlfile, "XPamImportXml", importMode, false, MDPartsManagement.ImportIdentifier.UniqueID, strFieldMapping);
                }
            }
        }

        /// <summary>
        /// Runs the host "import" action with a fixed page name, scale and offset, but only when
        /// the action exists; otherwise nothing happens.
        /// </summary>
        public void importDXF(String dxfFile)
        {
            Quadato.DorvaLix.ApplicationFramework.Action a = mAM.FindAction("import");
            if (a != null)
            {
                ActionCallingContext ctx = new ActionCallingContext();
                ctx.AddParameter("TYPE", "DXFPAGE");
                ctx.AddParameter("PAGENAME", "666");
                ctx.AddParameter("IMPORTFILE", dxfFile);
                ctx.AddParameter("XSCALE", "0.5");
                ctx.AddParameter("YSCALE", "0.5");
                ctx.AddParameter("XOFFSET", "100");
                ctx.AddParameter("YOFFSET", "100");
                a.Execute(ctx);
            }

        }

        /// <summary>
        /// Starts interactive macro insertion for the file through the command line interpreter.
        /// </summary>
        public void insertMacro(string filename)
        {
            ActionCallingContext ctx = new ActionCallingContext();
            ctx.AddParameter("Name", "XMIaInsertMacro");
            ctx.AddParameter("filename", filename);

            CommandLineInterpreter cli = new CommandLineInterpreter();
            cli.Execute("XGedStartInteractionAction", ctx);
        }

        /// <summary>
        /// Copies the file to a fresh temp ".dxf" name and imports DXF/DWG files from the temp
        /// folder into the open project. It then starts interactive macro insertion for a newly
        /// generated temp ".ema" name.
        /// </summary>
        public void insertDXFDWG(string filename)
        {
            string folder = Path.GetTempPath();
            // GetTempPath ends with a directory separator; the import call gets the folder without
            // it.
            string shortfolder = folder.Substring(0, folder.Length - 1);

            string tempFile = TempFile.getTempFile("eic", "dxf");
            if (File.Exists(tempFile))
            {
                File.Delete(tempFile);
            }
            File.Copy(filename, tempFile);

            var import = new Quadato.DorvaLix.HEServices.Import();
            var project = getOpenProject();
            if (project == null)
            {
                EMessageBox.ShowWarning(null, Resources.FunctionOnlyWithOpenProjectEM, "EIC");
                return;
            }

            import.DXFDWGFiles(project.ProjectLinkFilePath, shortfolder, shortfolder, "");

            string teFile = TempFile.getTempFile("eic", "ema");

            ActionCallingContext ctx = new ActionCallingContext();
            ctx.AddParameter("Name", "XMIaInsertMacro");
            ctx.AddParameter("filename", teFile);

            CommandLineInterpreter cli = new CommandLineInterpreter();
            cli.Execute("XGedStartInteractionAction", ctx);
        }

        /// <summary>
        /// Fills the calling context with the selected part as the host's part selection reads it:
        /// "count", then property 22001 (part number) and 22002 (variant) of entry 1, joined by the context's "Separator".
        /// The part number is the one the parts database holds under the unique id, if any.
        /// </summary>
        public void createPartFillContext(ref string partNr, string uniqueId, int partType, bool createUniqueId, ref Context ctx)
        {
            // partNr is passed by reference, so any number the parts database finds for the unique
            // id replaces the caller's value.
            new PartsDatabaseAdapter().findPartByUniqeId(uniqueId, ref partNr);
            string separator = "";
            ctx.GetParameter("Separator", ref separator);
            ctx.AddParameter("count", "1");
            ctx.AddParameter("22001" + separator + "1", partNr);
            ctx.AddParameter("22002" + separator + "1", "1");
        }

        /// <summary>
        /// Returns true when the file should be overwritten. Once YesToAll or NoToAll is chosen,
        /// every later call returns that answer without prompting. Yes/No answers are remembered
        /// per file name, so answering No for "a.ema" makes a second call for "a.ema" return false
        /// without asking again.
        /// </summary>
        private bool askToOverwrite(string strFileName)
        {
            EnumDecisionReturn decision = m_LastOverwriteFileDecision;

            if (decision != EnumDecisionReturn.DECIDER_YESTOALL && decision != EnumDecisionReturn.DECIDER_NOTOALL)
            {
                if (m_dictFileToDecision == null)
                {
                    m_dictFileToDecision = new Dictionary<string, EnumDecisionReturn>();
                }

                if (m_dictFileToDecision.ContainsKey(strFileName))
                {
                    decision = m_dictFileToDecision[strFileName];
                }
                else
                {
                    decision = new Decider().Decide(EnumDecisionType.DECIDER_YESNONOTOALL, string.Format(Resources.FileExistsOverwriteFile, strFileName), Resources.FileAlreadyExists, EnumDecisionReturn.DECIDER_NO, EnumDecisionReturn.DECIDER_YES);

                    if (decision == EnumDecisionReturn.DECIDER_YES || decision == EnumDecisionReturn.DECIDER_NO)
                    {
                        m_dictFileToDecision.Add(strFileName, decision);
                    }
                    else if (decision == EnumDecisionReturn.DECIDER_YESTOALL || decision == EnumDecisionReturn.DECIDER_NOTOALL)
                    {
                        m_LastOverwriteFileDecision = decision;
                    }
                }
            }
            return decision == EnumDecisionReturn.DECIDER_YESTOALL || decision == EnumDecisionReturn.DECIDER_YES;
        }
    }
}
