/*
 * The download core behind the main window: reads the packages of a download source, a local
 * folder or the installed patches into Items, copies them filtered into another list, downloads
 * the selected packages (checked by size and MD5), installs them with their command and removes
 * patches. Each step is reported back through the window's do...FromThread methods.
 * A download source answers QuadatoDownloadSource + ServerParameters with a plain-text listing:
 * one package description (XML) a line, as a URL absolute or relative to the listing. The package
 * lies beside its description under the same name with the package's extension. A local folder
 * source lists its *.xml descriptions the same way.
 * A proxy password on the command line is Base64 of TripleDES (ECB, PKCS7) of its UTF-8 text, the
 * key being the MD5 hash of the key text.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace eDownloadManager
{
    public class DownloadHelper
    {
        // kept for every list, the window makes a new one for each initialisation
        private static string m_sServerParameters = Properties.Settings.Default.ServerParameters;
        /// <summary>
        /// Static like m_sServerParameters, so a filter set through one helper applies to every
        /// later init of any helper.
        /// </summary>
        private static string m_sProductFilter = string.Empty;

        // the MainWindow, typed only where it is called, so that the core runs without WPF
        private object m_Window;
        private Logging m_lLog = Logging.Instance;
        private CultureInfo m_cultureInfo = CultureInfo.CurrentUICulture;
        /// <summary>
        /// Used by Report to look up status texts in m_cultureInfo, which init replaces with the
        /// caller's culture.
        /// </summary>
        private ResourceManager rm = new ResourceManager("eDownloadManager.Properties.Resources", Assembly.GetExecutingAssembly());

        public DownloadHelper(object window)
        {
            m_Window = window;
            // The comparer keeps Items ordered as items are added, so callers never sort it
            // themselves.
            Items = new SortedObservableCollection<DownloadItem>(new DownloadItemComparer());
        }

        #region Properties
        public SortedObservableCollection<DownloadItem> Items { get; private set; }
        public DownloadItemActions Actions { get; set; }
        public bool Errors { get; private set; }
        public DownloadItem LastItem { get; private set; }

        public string ServerParameters
        {
            get { return m_sServerParameters; }
            set { m_sServerParameters = value; }
        }

        public string ProductFilter
        {
            get { return m_sProductFilter; }
            set { m_sProductFilter = value; }
        }

        public List<DownloadItem> SelectedItems
        {
            // Rebuilt on each read as a separate list, so the action loops take one snapshot and
            // later changes to Items do not affect a running loop.
            get { return Items.Where(di => di.IsSelected).ToList(); }
        }

        public Dictionary<string, DownloadItem> ItemsToDownload
        {
            // Grouping by Id keeps the first selected item per Id, so a package listed twice is
            // fetched once; e.g. two selected items with Id "A" and one with "B" give two entries.
            get { return SelectedItems.Where(di => !di.IsDownloaded).GroupBy(di => di.Id).ToDictionary(g => g.Key, g => g.First()); }
        }

        public Dictionary<string, DownloadItem> ItemsToInstall
        {
            get { return SelectedItems.Where(di => !di.IsInstalled(false)).GroupBy(di => di.Id).ToDictionary(g => g.Key, g => g.First()); }
        }
        #endregion

        #region Items
        public DownloadItem Item(string sId)
        {
            return Items.FirstOrDefault(di => di.Id == sId);
        }

        /// <summary>
        /// The other items whose product code the given id (ProductCode;Version;ProductCodesUsed) names.
        /// </summary>
        public List<DownloadItem> GetItems(string sId)
        {
            // Splits on comma or semicolon, so "A;1.0;B,C" gives A, 1.0, B and C; items whose
            // ProductCode is among them are returned, except the item whose Id is exactly the
            // given string.
            string[] saCodes = sId.Split(",;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            return Items.Where(di => di.Id != sId && saCodes.Contains(di.ProductCode)).ToList();
        }

        public string GetHelpInfoTarget(string sKey)
        {
            // Keys are the normalised version, a dash and the name, e.g. version "3.01.2" and name
            // "Core" give "3.1.2-Core"; an item whose version string is not a valid Version makes
            // the constructor throw here.
            DownloadItem diFound = Items.FirstOrDefault(di => string.Format("{0}-{1}", new Version(di.Version), di.Name) == sKey);
            return diFound == null ? string.Empty : diFound.InfoUrl;
        }
        #endregion

        #region init
        /// <summary>
        /// Returns false at once when the listing cannot be read; otherwise each description is
        /// loaded on its own, failures are logged and skipped, and true means no package failed.
        /// </summary>
        public bool init(string sSource, string sTargetFolder, StringCollection scVersionFilter, DownloadItemActions diaAction, CultureInfo ci)
        {
            Actions = diaAction;
            m_cultureInfo = ci;
            Errors = false;
            Items.Clear();
            List<string> lDescriptions = new List<string>();
            try
            {
                // An existing directory counts as a local source; anything else must parse as an
                // absolute URI or the catch below ends init.
                if (Directory.Exists(sSource))
                    lDescriptions.AddRange(Directory.GetFiles(sSource, "*.xml"));
                else
                {
                    Uri uriListing = new Uri(new Uri(sSource), Regex.Replace(ServerParameters, @"\{\d\}", string.Empty));
                    // Each non-empty listing line resolves against the listing URL, so relative
                    // lines are taken relative to its folder.
                    using (WebClient wc = new WebClient())
                        foreach (string sLine in wc.DownloadString(uriListing).Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                            lDescriptions.Add(new Uri(uriListing, sLine.Trim()).AbsoluteUri);
                }
            }
            catch (Exception ex)
            {
                m_lLog.WriteLogging(string.Format("Source \"{0}\" not readable: {1}", sSource, ex.Message), Logging.MessageType.Error, Logging.MessageLevel.Standard);
                Errors = true;
                return false;
            }

            // With no window there is no progress reporting and, below, no installed-platform list
            // for the items.
            if (m_Window != null)
                ReportInit(lDescriptions.Count);
            foreach (string sDescription in lDescriptions)
            {
                try
                {
                    string sXml;
                    using (WebClient wc = new WebClient { Encoding = Encoding.UTF8 })
                        sXml = wc.DownloadString(sDescription);
                    DownloadItem di = new DownloadItem(sDescription, sXml, sTargetFolder, scVersionFilter, diaAction, ci, m_lLog, m_Window == null ? null : InstalledPlatforms(), ProductFilter);
                    // Items with zero length are dropped without setting Errors, so they neither
                    // show nor fail init.
                    if (di.FileLength == 0)
                        continue;
                    Items.Add(di);
                    LastItem = di;
                    if (m_Window != null)
                        ReportStep(di, new Dictionary<string, object> { { "Status", di.Status } });
                }
                catch (Exception ex)
                {
                    // The whole exception is logged, not just its message, and the loop moves on
                    // to the next description.
                    m_lLog.WriteLogging(string.Format("Package \"{0}\": {1}", sDescription, ex), Logging.MessageType.Error, Logging.MessageLevel.Standard);
                    Errors = true;
                }
            }
            return !Errors;
        }

        public void initRemovePatchList()
        {
            Actions = DownloadItemActions.REMOVE_PATCH;
            Items.Clear();
            foreach (string[] saProduct in Products.GetInstalledProducts())
            {
                Version version;
                // Products whose version string is not a valid Version contribute no patch rows.
                if (!Version.TryParse(saProduct[2], out version))
                    continue;
                foreach (string sPatch in Tools.getAllPatches(saProduct[0]))
                {
                    DownloadItem di = new DownloadItem(m_cultureInfo, m_lLog, version, saProduct[3], saProduct[0], sPatch, saProduct[2], Tools.PatchDisplayName(saProduct[0], sPatch), string.Empty);
                    di.ParentAction = DownloadItemActions.REMOVE_PATCH;
                    Items.Add(di);
                    LastItem = di;
                }
            }
        }

        /// <summary>
        /// Copies the items of the given target system (all when empty) whose version matches an
        /// entry of the filter ("a.b.c" or "a.b.c|TargetSystem"; all when the filter is empty).
        /// </summary>
        public void CopyTo(DownloadHelper dhTarget, StringCollection scVersionFilter, string sTargetSystem)
        {
            // The target's Items are not cleared here, so repeated calls append to what it already
            // holds.
            dhTarget.Actions = Actions;
            foreach (DownloadItem di in Items.ToList())
            {
                if (!string.IsNullOrEmpty(sTargetSystem) && !di.TargetSystem.Equals(sTargetSystem))
                    continue;
                // E.g. a filter of "3.1.2|Server" keeps items whose version matches 3.1.2 by
                // Products.IsEqual and whose target system is "Server", while "3.1.2" alone keeps
                // that version for every system.
                if (scVersionFilter.Count > 0 && !scVersionFilter.Cast<string>().Select(s => s.Split('|'))
                        .Any(sa => Products.IsEqual(sa[0], di.Version) && (sa.Length < 2 || sa[1].Equals(di.TargetSystem))))
                    continue;
                // The action is stamped on the source item before copying so the copy carries it;
                // NONE leaves the item's own ParentAction.
                if (Actions != DownloadItemActions.NONE)
                    di.ParentAction = Actions;
                DownloadItem diCopy = new DownloadItem(m_cultureInfo, m_lLog);
                // A fresh item is filled so the two helpers never share item instances.
                di.CopyTo(diCopy);
                dhTarget.Items.Add(diCopy);
                dhTarget.LastItem = diCopy;
            }
        }
        #endregion

        #region Actions
        public void CopyItems(DownloadItemActions diaAction)
        {
            Errors = false;
            List<DownloadItem> lSelected = SelectedItems;
            for (int i = 0; i < lSelected.Count; i++)
            {
                DownloadItem di = lSelected[i];
                LastItem = di;
                // Already downloaded items skip Download through short-circuiting; a failed
                // download is reported at 0% and is not installed.
                if (!di.IsDownloaded && !Download(di, i, lSelected.Count))
                {
                    Errors = true;
                    Report(i, lSelected.Count, di, "IDS_Status_NotDownloaded", "DownloadPercent", 0);
                }
                else if (diaAction == DownloadItemActions.DOWNLOAD_INSTALL)
                    Install(di, i, lSelected.Count);
                else
                    Report(i, lSelected.Count, di, "IDS_Status_Downloaded", "DownloadPercent", 100);
            }
        }

        public void InstallItems()
        {
            Errors = false;
            List<DownloadItem> lSelected = SelectedItems;
            for (int i = 0; i < lSelected.Count; i++)
            {
                LastItem = lSelected[i];
                Install(lSelected[i], i, lSelected.Count);
            }
        }

        public void RemovePatch()
        {
            Errors = false;
            List<DownloadItem> lSelected = SelectedItems;
            for (int i = 0; i < lSelected.Count; i++)
            {
                DownloadItem di = lSelected[i];
                LastItem = di;
                try
                {
                    di.UninstallPatch();
                }
                catch (Exception ex)
                {
                    m_lLog.WriteLogging(ex.ToString(), Logging.MessageType.Error, Logging.MessageLevel.Standard);
                }
                // Success is judged by re-reading the installed patches, not by UninstallPatch;
                // after a logged exception the check still runs, so a patch that is gone counts as
                // removed.
                bool bRemoved = !Tools.getAllPatches(di.ProductCode).Contains(di.PatchCode);
                Errors |= !bRemoved;
                Report(i, lSelected.Count, di, bRemoved ? "IDS_Status_NotInstalled" : "IDS_Status_Installed", "InstallPercent", bRemoved ? 100 : 0);
            }
        }

        private bool Download(DownloadItem di, int iItem, int iCount)
        {
            try
            {
                // Creates the target folder first so File.Create below does not fail on a new
                // download folder.
                Directory.CreateDirectory(Path.GetDirectoryName(di.TargetFile));
                using (WebResponse response = WebRequest.Create(new Uri(di.FullPath)).GetResponse())
                using (Stream sIn = response.GetResponseStream())
                using (FileStream fsOut = File.Create(di.TargetFile))
                {
                    byte[] baBuffer = new byte[65536];
                    long lDone = 0;
                    int iRead, iPercent = 0;
                    while ((iRead = sIn.Read(baBuffer, 0, baBuffer.Length)) > 0)
                    {
                        fsOut.Write(baBuffer, 0, iRead);
                        lDone += iRead;
                        // Reports only when the whole percentage rises; e.g. with 1,000,000 bytes
                        // and 65,536-byte reads the first report is 6% and the next 13%, and
                        // Math.Min caps overlong responses at 100.
                        if (m_Window != null && lDone * 100 / di.FileLength > iPercent)
                        {
                            iPercent = (int)Math.Min(100, lDone * 100 / di.FileLength);
                            ReportUpdate(iItem, iCount, di, new Dictionary<string, object> { { "DownloadPercent", iPercent } });
                        }
                    }
                }
                // The description is saved beside the package under the same name, the layout a
                // local folder source expects, so the download folder can serve as a source later.
                File.WriteAllText(Path.ChangeExtension(di.TargetFile, ".xml"), di.DescriptionFile, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                m_lLog.WriteLogging(string.Format("Download of \"{0}\" failed: {1}", di.FullPath, ex.Message), Logging.MessageType.Error, Logging.MessageLevel.Standard);
            }
            // Whatever happened above, the item's own check decides; on failure the partial or
            // unverified file is deleted.
            if (di.IsDownloaded)
                return true;
            File.Delete(di.TargetFile);
            return false;
        }

        private void Install(DownloadItem di, int iItem, int iCount)
        {
            bool bInstalled = false;
            try
            {
                // Element 0 is the program and element 1, if present, its whole argument string;
                // further elements are not passed.
                string[] saCall = di.InstallationCall;
                m_lLog.WriteLogging(string.Format("Install: {0}", string.Join(" ", saCall)), Logging.MessageType.Message, Logging.MessageLevel.Standard);
                // With UseShellExecute false the program is started directly, and WaitForExit
                // blocks this thread until the installer ends.
                using (Process process = Process.Start(new ProcessStartInfo(saCall[0], saCall.Length > 1 ? saCall[1] : string.Empty) { UseShellExecute = false }))
                {
                    process.WaitForExit();
                    // 3010: installed, a restart is needed
                    bInstalled = process.ExitCode == 0 || process.ExitCode == 3010;
                }
            }
            catch (Exception ex)
            {
                m_lLog.WriteLogging(ex.ToString(), Logging.MessageType.Error, Logging.MessageLevel.Standard);
            }
            // Errors only accumulates across items; it is reset at the start of each action.
            Errors |= !bInstalled;
            Report(iItem, iCount, di, bInstalled ? "IDS_Status_Installed" : "IDS_Status_NotInstalled", "InstallPercent", bInstalled ? 100 : 0);
        }

        private void Report(int iItem, int iCount, DownloadItem di, string sStatus, string sPercent, int iPercent)
        {
            di.Status = rm.GetString(sStatus, m_cultureInfo);
            if (m_Window != null)
                ReportUpdate(iItem, iCount, di, new Dictionary<string, object> { { "Status", di.Status }, { sPercent, iPercent } });
        }
        #endregion

        #region Window
        /// <summary>
        /// Each cast to MainWindow sits in its own non-inlined method, so the window type is only
        /// needed when one of these runs, which the null checks on m_Window can prevent entirely.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<InstalledPlatform> InstalledPlatforms()
        {
            return ((MainWindow)m_Window).m_installedPlatforms;
        }

        /// <summary>
        /// The total is the number of descriptions; each added item advances one step through
        /// ReportStep, so dropped or failed descriptions leave the bar short of full.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportInit(double dCountOfSteps)
        {
            ((MainWindow)m_Window).doInitProgressFromThread(dCountOfSteps, "init");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportStep(DownloadItem di, Dictionary<string, object> dictChanges)
        {
            ((MainWindow)m_Window).doSetCurrentStepFromThread(1, di, dictChanges);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportUpdate(int iItem, int iCount, DownloadItem di, Dictionary<string, object> dictChanges)
        {
            ((MainWindow)m_Window).doUpdateFromThread(iItem, iCount, di, dictChanges);
        }
        #endregion

        #region static
        public static string GetDownloadFolder()
        {
            // A configured folder wins; otherwise a fixed Download subfolder of the shared
            // Documents folder is used.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.DownloadFolder))
                return Properties.Settings.Default.DownloadFolder;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "QUADATO", "Download");
        }

        public static string MD5(string sPath)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            using (FileStream fs = File.OpenRead(sPath))
                return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", string.Empty);
        }

        /// <summary>
        /// Size of a file or of a download (URL); 0 when it is missing.
        /// </summary>
        public static long FileSize(string sPath)
        {
            try
            {
                // Works for http and file URIs; HEAD is used only for HTTP so no body is fetched,
                // an unknown length of -1 becomes 0, and any failure also returns 0.
                WebRequest request = WebRequest.Create(new Uri(sPath));
                if (request is HttpWebRequest)
                    request.Method = "HEAD";
                using (WebResponse response = request.GetResponse())
                    return Math.Max(response.ContentLength, 0);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static string DecryptString(string sCipher, string sKey)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider { Key = md5.ComputeHash(Encoding.UTF8.GetBytes(sKey)), Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
            {
                // Input that is not Base64 makes FromBase64String throw, and nothing here catches
                // it, so the caller must.
                byte[] baCipher = Convert.FromBase64String(sCipher);
                return Encoding.UTF8.GetString(tdes.CreateDecryptor().TransformFinalBlock(baCipher, 0, baCipher.Length));
            }
        }
        #endregion
    }
}
