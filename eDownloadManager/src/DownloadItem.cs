/*
 * Models one installable package, built from XML text whose Info elements each carry a Name
 * attribute and a value. The main constructor parses those elements into fields and a
 * name-to-value dictionary. It then runs a chain of helpers that resolve the package path, filter
 * by product group and version, find the size and target file, and set an initial status; any
 * failing helper ends construction early with FileLength at zero. Properties then answer questions
 * lazily by querying Products, Tools and the file system, InterpreteDescription expands brace
 * placeholders in texts and commands, and the uninstall methods run msiexec.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Web;

namespace eDownloadManager
{
    /// <summary>
    /// Several properties do real work on each read: IsDownloaded hashes the target file,
    /// InstalledVersion and IsUsable query installed products and write log entries, and the
    /// TargetFile getter can rewrite the stored path. Reading them in loops or from UI bindings
    /// therefore costs time and has side effects.
    /// </summary>
    public class DownloadItem
    {
        /// <summary>
        /// Target-system values. The parsing constructor ends by folding every value other than x64
        /// into Win32, so x86 survives only on items from the patch constructor, which stores its
        /// argument as given.
        /// </summary>
        public const string TARGET_SYSTEM_WIN32 = "Win32";
        public const string TARGET_SYSTEM_X86 = "x86";
        public const string TARGET_SYSTEM_X64 = "x64";
        /// <summary>
        /// Selection flag; the IsSelected setter only changes it while the item is usable or the
        /// parent action is DOWNLOAD, and CopyTo copies it directly.
        /// </summary>
        private bool m_fIsSelected;

        /// <summary>
        /// Filled from the StandAllone Info element; bool.TryParse leaves it false when the element
        /// is missing or its text is not a boolean, which makes IsUsable demand an installed
        /// platform.
        /// </summary>
        private bool m_fStandallone;

        /// <summary>
        /// Filled from the Overridable Info element, with the same false default for missing or
        /// unparsable text.
        /// </summary>
        private bool m_fOverridable;
        private bool m_bHelpInfoVisibility;
        private bool m_bIsSelfUpdate;
        private bool m_fIsEnabled = true;
        /// <summary>
        /// Cached results of splitting and expanding the install and update commands; null means
        /// not yet computed, and CopyTo hands the same array references to the copy.
        /// </summary>
        private string[] m_sInstallationCallInterpreted = null;
        private string[] m_sUpdateCallInterpreted = null;
        private string m_sName = string.Empty;
        private string m_sPatchDisplayName = string.Empty;
        /// <summary>
        /// Parsed version object, set only by the patch constructor.
        /// </summary>
        private System.Version m_vVersion;
        private Dictionary<CultureInfo, string> m_dictDescription = new Dictionary<CultureInfo, string>();
        private long m_lSize;
        private int m_iStatus;
        private int m_iDownloadPercent;
        private int m_iInstallPercent;
        /// <summary>
        /// Installed platform entries from Products.GetInstalledInfos, fetched on first use by
        /// InstalledInfos; an empty result is fetched again on the next read.
        /// </summary>
        private StringCollection m_scInstalledInfos = new StringCollection();
        private string m_sDescription = string.Empty;
        /// <summary>
        /// Expanded form of m_sDescription; an empty string means not yet expanded, so a
        /// description that expands to nothing is expanded again on every read of Description.
        /// </summary>
        private string m_sDescriptionInterpreted = string.Empty;
        private string m_sInstallationCall = string.Empty;
        private string m_sUpdateCall = string.Empty;
        /// <summary>
        /// XML description text passed to the parsing constructor; RenameTargetFile rewrites its
        /// PackageName value, and InterpreteDescription reads it from disk instead when
        /// Tools.IllegalPath does not reject it as a path.
        /// </summary>
        private string m_sXmlContent = string.Empty;
        private string m_sSize = string.Empty;
        /// <summary>
        /// MD5 value from the CheckSum element, compared by exact string equality with
        /// DownloadHelper.MD5, so its letter case and format must match that helper's output.
        /// </summary>
        private string m_sCheckSum = string.Empty;
        private string m_sStatus = string.Empty;
        private string m_sVersion = string.Empty;
        private string m_sPatchDisplayVersion = string.Empty;
        private string m_sBaseVersion = string.Empty;
        /// <summary>
        /// Dot-separated parts of m_sVersion, filled by ConstructorHelper_CheckVersion or lazily by
        /// InstalledVersion.
        /// </summary>
        private string[] m_saVersion = new string[] { };
        private string m_sMainVersion = string.Empty;
        private string m_sFullPath = string.Empty;
        private string m_sProductGroup = string.Empty;
        private string m_sProductCode = string.Empty;
        private string m_sProductCodesUsed = string.Empty;
        private string m_sPatchCode = string.Empty;
        /// <summary>
        /// Target system as read from the XML, later normalised to x64 or Win32 by
        /// ConstructorHelper_CheckTargetPathAndTargetSystem.
        /// </summary>
        private string m_sTargetSystem = string.Empty;
        private string m_sCompanyName = string.Empty;
        /// <summary>
        /// Local path of the downloaded package; empty until ConstructorHelper_CheckTargetPath sets
        /// it, and RenameTargetFile and the TargetFile getter can change it afterwards.
        /// </summary>
        private string m_sTargetFile = string.Empty;
        /// <summary>
        /// Folder used for the {PackagePath} and {ExtractionPath} placeholders; for local INSTALL
        /// sources it may instead hold the package file's own path.
        /// </summary>
        private string m_sTargetPath = string.Empty;
        private string m_InfoUrl = string.Empty;
        private string m_sPackageName = string.Empty;
        private string m_sProductLanguage = String.Empty;
        /// <summary>
        /// Language id text from a LanguageId element, trimmed; it stays null when absent, which
        /// turns off the language-package check.
        /// </summary>
        private string m_sLanguageId;
        /// <summary>
        /// Internal id text, null when absent; compared against fixed strings by IsPlatformHotfix,
        /// IsDownloadManager and IsSetupManager and used for language-package detection.
        /// </summary>
        private string m_sInternalId;
        private string m_sLocalPackage = String.Empty;
        private string m_sInstallSource = String.Empty;
        private string m_sFeatureCode = String.Empty;
        private string m_sUninstallString = String.Empty;
        private bool m_bLanguagePackage = false;
        /// <summary>
        /// Set only for language packages, from IsVersionEqualGreater against the installed
        /// platforms; IsUsable requires it to be true for such packages.
        /// </summary>
        private bool m_bVersionEGAsInstalled = false;
        /// <summary>
        /// Entries from Check4Running or CheckForRunning elements, split on semicolons; both
        /// element names add to the same list, and CopyTo shares this list object with the copy.
        /// </summary>
        private List<string> m_slCheck4Running = new List<string>();
        /// <summary>
        /// Culture for status and language resource lookups; every constructor overwrites this
        /// current-UI-culture default.
        /// </summary>
        private CultureInfo m_cultureInfo = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// Culture for resolving resource placeholders in descriptions and info URLs; parsing may
        /// switch it to the culture whose Description attribute was chosen or to a Language
        /// attribute's culture.
        /// </summary>
        private CultureInfo m_cultureInfoDescription = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// Action requested for this item; Actions derives the next concrete step from it, and
        /// m_iActions only holds that last derived result.
        /// </summary>
        private DownloadItemActions m_iParentActions;
        private DownloadItemActions m_iActions;
        /// <summary>
        /// Info element values keyed by their Name attribute. The parsing constructor adds every
        /// element, InfoUrl and InterpreteDescription add missing ones on demand by reloading the
        /// XML, and CopyTo does not copy this dictionary.
        /// </summary>
        private Dictionary<string, string> m_dictElements = new Dictionary<string, string>();
        private Process m_InstallationProcess;
        private Logging m_lLog;
        /// <summary>
        /// Accepted versions; ConstructorHelper_CheckVersion compares m_sVersion against each
        /// entry, and CopyTo shares the collection.
        /// </summary>
        private StringCollection m_sVersionFilter= new StringCollection();
       
        /// <summary>
        /// Looks up localized strings from the application's resources; GetString returns null for
        /// an unknown name, which the placeholder code treats as no replacement.
        /// </summary>
        private ResourceManager rm = new ResourceManager("eDownloadManager.Properties.Resources", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Creates an empty item with only culture and logger set; m_sTargetFile stays empty, so
        /// IsDownloaded reports false, and InstalledVersion reports " - " while the name is empty.
        /// </summary>
        public DownloadItem(CultureInfo ci, Logging Protocol)
        {
            m_cultureInfo = ci;
            m_cultureInfoDescription = ci;
            m_lLog = Protocol;
        }

        /// <summary>
        /// Builds an item from a description: SourcePath locates the package source, localFile is
        /// the XML text itself, and TargetPath is the download folder. The helpers run in a fixed
        /// order because each reads fields set by earlier ones, and a false result stops
        /// construction with m_lSize at zero and without the final status log.
        /// </summary>
        public DownloadItem(string SourcePath, string localFile, string TargetPath, StringCollection VersionFilter, DownloadItemActions Actions, CultureInfo ci, Logging Protocol, List<InstalledPlatform> installedPlatforms, string sProductFilter)
        {
            m_cultureInfo = ci;
            m_cultureInfoDescription = ci;
            m_lLog = Protocol;

            m_iDownloadPercent = 0;
            m_iInstallPercent = 0;
            m_iParentActions = Actions;
            m_sVersionFilter = VersionFilter;
            m_sXmlContent = localFile;
            // Parsing comes first: every later helper reads the name, package name, version, size
            // and codes filled here.
            ConstructorHelper_ParseXML(SourcePath, localFile, installedPlatforms);
            // Needs m_sInternalId and m_sLanguageId from parsing, and runs before any early exit,
            // so language detection is done even for rejected items.
            ConstructorHelper_CheckInternalId(installedPlatforms);
            // Resolves m_sFullPath; it runs before ConstructorHelper_CheckPackageName, so the
            // "<name>.msi" default is not yet available to it.
            if (!ConstructorHelper_CheckDownloadPath(SourcePath))
                return;
            if (!ConstructorHelper_CheckProductGroup(sProductFilter))
                return;
            // Also fixes m_saVersion and m_sMainVersion, which IsUsable and InstalledVersion rely
            // on later.
            if (!ConstructorHelper_CheckVersion())
                return;
            ConstructorHelper_CheckCompanyName();
            ConstructorHelper_CheckPackageName();
            // Falls back to asking DownloadHelper for the size of m_sFullPath when the XML gave
            // none.
            if (!ConstructorHelper_CheckFileSize())
                return;
            // Sets m_sTargetFile, which the status and installation-call helpers below need.
            if (!ConstructorHelper_CheckTargetPath(TargetPath))
                return;
            ConstructorHelper_InitDownloadAndInstallStatus();
            // Runs after the status helper, so the status is computed while m_sTargetSystem still
            // holds the raw XML value.
            ConstructorHelper_CheckTargetPathAndTargetSystem();
            ConstructorHelper_CheckInstallationCall();
            // The package path is only logged at debug level 4 or higher.
            if(Properties.Settings.Default.DebugLevel >= 4)
                m_lLog.WriteLogging(string.Format("package path: \"{0}\"", m_sFullPath), Logging.MessageType.Message, Logging.MessageLevel.Standard);
            m_lLog.WriteLogging(string.Format("{0}: {1}", ToString(), m_sStatus), Logging.MessageType.Message, Logging.MessageLevel.Standard);
        }

        public DownloadItem(CultureInfo ci, Logging Protocol, Version version, string targetSystem, string productCode, string patchCode, string patchDisplayVersion, string patchDisplayName, string uninstallString)
        {
            m_cultureInfo = ci;
            m_cultureInfoDescription = ci;
            m_lLog = Protocol;
            m_vVersion = version;
            m_sVersion = version.ToString();
            m_sBaseVersion = version.ToString();
            m_sMainVersion = version.ToString();
            m_sTargetSystem = targetSystem;
            m_sProductCode = productCode;
            m_sPatchCode = patchCode;
            m_sPatchDisplayVersion = patchDisplayVersion;
            m_sPatchDisplayName = patchDisplayName;
            m_sUninstallString = uninstallString;
            m_sName = patchDisplayName;
            // This lookup uses the thread's current UI culture, whereas the status below uses the
            // culture passed in.
            m_sDescription = string.Format("{0} {1}.{2}.{3}", rm.GetString("IDS_Patch_Description"), version.Major, version.Minor, version.Build);
            m_sDescriptionInterpreted = m_sDescription;
            m_sStatus = rm.GetString("IDS_Status_Installed", m_cultureInfo);
        }

        /// <summary>
        /// Requested action; setting it changes what Actions, TargetFile, IsSelected and IsUsable
        /// do.
        /// </summary>
        public DownloadItemActions ParentAction
        {
            get { return m_iParentActions; }
            set { m_iParentActions = value; }
        }

        /// <summary>
        /// True when the product code equals one of two fixed code strings, using a
        /// culture-sensitive, case-sensitive comparison, so codes that differ in letter case do not
        /// match.
        /// </summary>
        public bool IsLicenseClient
        {
            get { return ((m_sProductCode.CompareTo("{0100BD88-3990-431F-9175-AB60E31AFFDE}") == 0) || (m_sProductCode.CompareTo("{06400E16-27C0-412B-AB67-6A677D35C85D}") == 0)); }
        }

        public bool IsIdentityClient
        {
            get { return ((m_sProductCode.CompareTo("{9740CB0D-D1EE-4222-BC1E-6EB9B6C0ECB1}") == 0) || (m_sProductCode.CompareTo("{9675E5AC-E101-44CD-8112-5878D734FFBF}") == 0)); }
        }

        /// <summary>
        /// Relaxes version rules: InstalledVersion skips its main-version match,
        /// ConstructorHelper_CheckVersion accepts any found installation, and IsUsable treats the
        /// platform as present.
        /// </summary>
        public bool IsLicense
        {
            get { return (IsLicenseClient || IsIdentityClient); }
        }

        /// <summary>
        /// Derives the next step from the requested action and the download state. DOWNLOAD gives
        /// NONE once downloaded and DOWNLOAD before; DOWNLOAD_INSTALL gives INSTALL once downloaded
        /// and DOWNLOAD before; INSTALL gives NONE once downloaded and INSTALL before; REMOVE_PATCH
        /// passes through; anything else gives NONE. Each read calls IsDownloaded, which hashes the
        /// file.
        /// </summary>
        public DownloadItemActions Actions
        {
            get
            {
                switch (m_iParentActions)
                {
                    case DownloadItemActions.DOWNLOAD:
                        if (IsDownloaded)
                            m_iActions = DownloadItemActions.NONE;
                        else
                            m_iActions = DownloadItemActions.DOWNLOAD;
                        break;
                    case DownloadItemActions.DOWNLOAD_INSTALL:
                        if (IsDownloaded)
                            m_iActions = DownloadItemActions.INSTALL;
                        else
                            m_iActions = DownloadItemActions.DOWNLOAD;
                        break;
                    case DownloadItemActions.INSTALL:
                        if (IsDownloaded)
                            m_iActions = DownloadItemActions.NONE;
                        else
                            m_iActions = DownloadItemActions.INSTALL;
                        break;
                    case DownloadItemActions.REMOVE_PATCH:
                        m_iActions = DownloadItemActions.REMOVE_PATCH;
                        break;
                    default:
                        m_iActions = DownloadItemActions.NONE;
                        break;
                }
                return m_iActions;
            }
        }

        public string Checksum
        {
            get { return m_sCheckSum; }
        }

        public string CompanyName
        {
            get { return m_sCompanyName; }
        }

        /// <summary>
        /// Expands placeholders on first read and caches the result.
        /// </summary>
        public string Description
        {
            get
            {
                if (m_sDescriptionInterpreted == string.Empty)
                    m_sDescriptionInterpreted = InterpreteDescription(m_sDescription);

                return m_sDescriptionInterpreted;
            }
        }

        public string DescriptionFile
        {
            get { return m_sXmlContent; }
        }

        public int DownloadPercent
        {
            get { return m_iDownloadPercent; }
            set { m_iDownloadPercent = value; }
        }

        /// <summary>
        /// Extension of the package path, such as .msi or .msp; IsInstalled, CanUpdate and
        /// Uninstall branch on it.
        /// </summary>
        public string Extension
        {
            get { return Path.GetExtension(m_sFullPath); }
        }

        /// <summary>
        /// Plain stored value, separate from the {ExtractionPath} placeholder, which
        /// InterpreteDescription builds from m_sTargetPath and the target file name.
        /// </summary>
        public string ExtractionPath
        {
            set;
            get;
        }

        public int InstallPercent
        {
            get { return m_iInstallPercent; }
            set { m_iInstallPercent = value; }
        }

        public string PackageName
        {
            set { m_sPackageName = value; }
            get { return m_sPackageName; }
        }

        public string ProductLanguage
        {
            set { m_sProductLanguage = value; }
            get { return m_sProductLanguage; }
        }

        /// <summary>
        /// Package size in bytes; zero after the parsing constructor stops early.
        /// </summary>
        public long FileLength
        {
            get { return m_lSize; }
            set { m_lSize = value; }
        }

        public string FullPath
        {
            get { return m_sFullPath; }
        }

        public bool IsLanguagePackage
        {
            get { return m_bLanguagePackage; }
        }

        public string LanguageID
        {
            get { return m_sLanguageId; }
        }
        public string InternalID
        {
            get { return m_sInternalId; }
        }

        /// <summary>
        /// Compares the internal id text with a fixed value, and a missing id gives false;
        /// IsDownloadManager and IsSetupManager below follow the same pattern with their own fixed
        /// values.
        /// </summary>
        public bool IsPlatformHotfix()
        {
            bool retVal = false;
            if (m_sInternalId != null && m_sInternalId == "1000")
                retVal = true;
            return retVal;
        }
        public bool IsDownloadManager()
        {
            bool retVal = false;
            if (m_sInternalId != null && m_sInternalId == "2201")
                retVal = true;
            return retVal;
        }

        public bool IsSetupManager()
        {
            bool retVal = false;
            if (m_sInternalId != null && m_sInternalId == "2200")
                retVal = true;
            return retVal;
        }

        /// <summary>
        /// Splits the command at its first space into a program part and an argument part, expands
        /// placeholders in each, and caches the array. The default command msiexec /i "C:\d\a.msi"
        /// INSTALLLEVEL="999" /qb gives msiexec and the rest of the line. On any expansion error
        /// the array holds a single empty string.
        /// </summary>
        public string[] InstallationCall
        {
            get
            {
                if (m_sInstallationCallInterpreted == null)
                    m_sInstallationCallInterpreted = InterpreteDescription(m_sInstallationCall, true);

                return m_sInstallationCallInterpreted;
            }
        }
         /// <summary>
         /// Same as InstallationCall, for the UpdateCommand text; an empty update command gives a
         /// single empty element.
         /// </summary>
         public string[] UpdateCall
        {
            get
            {
                if (m_sUpdateCallInterpreted == null)
                    m_sUpdateCallInterpreted = InterpreteDescription(m_sUpdateCall, true);

                return m_sUpdateCallInterpreted;
            }
        }

        public string InstalledVersion
        {
            get
            {
                // Without a name no lookup is possible; " - " is the sentinel that CanUpdate and
                // ConstructorHelper_CheckVersion test for.
                if (m_sName.Equals(string.Empty))
                    return " - ";

                string sFirst = Products.Installed(m_sName, m_sTargetSystem);
                if (sFirst.StartsWith(string.Format("{0}|{1}", "{00000000-0000-0000-0000-000000000000}", "0.0.0.0")))
                {
                    // Two product-code lookups follow: Products.InstalledProductCode, and the
                    // first entry of Tools' cached installed list that starts with the code,
                    // ignoring case.
                    sFirst = Products.InstalledProductCode(m_sProductCode);
                    // The IsNullOrEmpty test inside the predicate makes an empty product code
                    // match nothing, since every string starts with the empty string.
                    string sSecond = Tools.Instance.InstalledProducts.Where(s => s.StartsWith(m_sProductCode, StringComparison.OrdinalIgnoreCase) && !String.IsNullOrEmpty(m_sProductCode)).FirstOrDefault();
                    if (string.IsNullOrEmpty(sSecond))
                    {
                        m_lLog.WriteLogging(string.Format("Product: {0} not found", m_sProductCode), Logging.MessageType.Message, Logging.MessageLevel.Advanced);
                        return " - ";
                    }

                    m_lLog.WriteLogging(string.Format("InstalledVersion:\r\nFirst method:\t{0}\r\nSecond method:\t{1}", sFirst, sSecond), Logging.MessageType.Message, Logging.MessageLevel.Advanced);
                    // When the two lookups disagree, the cached-list entry wins; the comparison
                    // ignores case.
                    if (!sFirst.ToUpper().StartsWith(sSecond.ToUpper()))
                        sFirst = sSecond;

                }
                string[] saInstalled = sFirst.Split('|');
                if (saInstalled.Length < 1)
                {
                    Logging.Instance.WriteLogging("No version information found!", Logging.MessageType.Warning, Logging.MessageLevel.Advanced);
                    return " - ";
                }

                // Items from the other constructors have no split version yet; this needs
                // m_sVersion to have at least three dot-separated parts.
                if (m_saVersion.Length == 0)
                    m_saVersion = m_sVersion.Split('.');
                if (m_sMainVersion.Equals(string.Empty))
                    m_sMainVersion = string.Format("{0}.{1}.{2}", m_saVersion[0], m_saVersion[1], m_saVersion[2]);

                if (this.IsLicense)
                    return saInstalled[1];
                else if (!Products.IsEqual(m_sMainVersion, saInstalled[1]))
                    return " - ";

                return saInstalled[1];
            }
        }

        /// <summary>
        /// True only when the target file exists, its length equals m_lSize and its MD5 equals the
        /// non-empty expected checksum; with an empty checksum it is always false. Any other
        /// outcome also resets DownloadPercent to 0, and an existing but mismatching file is logged
        /// with its expected and measured values.
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                if (m_sTargetFile.Equals(string.Empty))
                    return false;
                FileInfo fiLocalFile = new FileInfo(m_sTargetFile);
                string sLocalMd5 = string.Empty;
                if (fiLocalFile.Exists)
                {
                    if (fiLocalFile.Length.Equals(m_lSize) && !m_sCheckSum.Equals(string.Empty))
                    {
                        sLocalMd5 = DownloadHelper.MD5(m_sTargetFile);
                        if (sLocalMd5.Equals(m_sCheckSum))
                            return true;
                    }
                }
                m_iDownloadPercent = 0;
                if (fiLocalFile.Exists)
                {
                    m_lLog.WriteLogging(string.Format("Download of file: \"{0}\" failed!", m_sTargetFile), Logging.MessageType.Error, Logging.MessageLevel.Verbose);
                    m_lLog.WriteLogging(string.Format("Expected checksum: \"{0}\", expected file size: \"{1}\"", m_sCheckSum, m_lSize), Logging.MessageType.Error, Logging.MessageLevel.Standard);
                    m_lLog.WriteLogging(string.Format("Measured checksum: \"{0}\", measured file size: \"{1}\"", sLocalMd5, fiLocalFile.Length), Logging.MessageType.Error, Logging.MessageLevel.Standard);
                }
                return false;
            }
        }

        public bool IsInstalled(bool bCheckDirect)
        {
            if (Path.GetExtension(m_sFullPath).ToLower() == ".msp")
            {
                var list = Tools.getAllPatches(this.m_sProductCode);
                if (list.Contains(m_sPatchCode))
                    return true;
            }
            else
            {
                if (bCheckDirect)
                {
                    bool bProductFound = false;
                    Tools.Instance.CheckInstalledProducts(ref bProductFound, m_sProductCode, m_sVersion);
                    return bProductFound;
                }

                return Tools.Instance.InstalledProducts.Any(s => s.Equals(string.Format("{0}|{1}", m_sProductCode, m_sVersion), StringComparison.OrdinalIgnoreCase));
            }
            return false;
        }

        /// <summary>
        /// Reports whether the package source resolves to this machine. URI points to the local
        /// target file when that is already valid, otherwise to the package path, and each address
        /// of its host counts when it is a loopback address or equals one of this machine's
        /// addresses. Once an address matched, a missing TargetFile makes the result false; reading
        /// TargetFile may also move the target path for DOWNLOAD_INSTALL items.
        /// </summary>
        public bool IsLocal
        {
            get
            {
                IPAddress[] AddressesLocalHost;
                IPAddress[] AddressesGlobalHost;
                bool Comparison = false;
                AddressesLocalHost = Dns.GetHostAddresses(URI.Host);
                AddressesGlobalHost = Dns.GetHostAddresses(Dns.GetHostName());

                foreach (IPAddress IpAddrL in AddressesLocalHost)
                {
                    if (IPAddress.IsLoopback(IpAddrL))
                    {
                        Comparison = true;
                        break;
                    }

                    // The break inside leaves only this inner loop; the outer loop goes on with
                    // Comparison already true.
                    foreach (IPAddress IpAddrG in AddressesGlobalHost)
                    {
                        if (IpAddrL.Equals(IpAddrG))
                        {
                            Comparison = true;
                            break;
                        }
                    }

                    if (Comparison)
                    {
                        if (!File.Exists(TargetFile))
                            return false;
                    }
                }
                return Comparison;
            }
        }

        public bool IsSelected
        {
            get
            {
                return m_fIsSelected;
            }
            set
            {
                // Values are ignored, including false, unless the item is usable or only a
                // download is requested; IsUsable runs its product queries and logging on every
                // set.
                if (this.IsUsable || m_iParentActions == DownloadItemActions.DOWNLOAD)
                    m_fIsSelected = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return m_fIsEnabled;
            }
            set
            {
                m_fIsEnabled = value;
            }
        }

        /// <summary>
        /// Fetched on first read; IsUsable searches it for the text "mainversion|targetsystem".
        /// </summary>
        public StringCollection InstalledInfos
        {
            get
            {
                if (m_scInstalledInfos.Count == 0)
                    m_scInstalledInfos = Products.GetInstalledInfos();

                return m_scInstalledInfos;
            }
        }

        /// <summary>
        /// Decides whether the package can be offered. A package that is not standalone needs its
        /// platform, an InstalledInfos entry such as "5.2.1|x64", which license packages are
        /// assumed to have; it must also pass one of the base-version tests below, and for install
        /// actions the platform must be present. A standalone package is usable except when an
        /// install action targets x64 on a 32-bit system. Language packages additionally need
        /// m_bVersionEGAsInstalled.
        /// </summary>
        public bool IsUsable
        {
            get
            {
                bool fUsable = m_fStandallone;

                if (!fUsable)
                {
                    m_lLog.WriteLogging(string.Format("Class: DownloadItem (IsUsable): Package: \"{0}\" needs installed platform!", Name), Logging.MessageType.Message, Logging.MessageLevel.Advanced);

                    string sNeededPlatform = string.Format("{0}|{1}", m_sMainVersion, m_sTargetSystem);
                    bool bIsInstalled = this.InstalledInfos.Contains(sNeededPlatform);
                    if (this.IsLicense)
                    {
                        bIsInstalled = true;
                    }
                    // Any one condition suffices: no base version, a base version equal to the
                    // installed version, at least one installed patch for the product, or no patch
                    // code. The || order means InstalledVersion is only queried when a base
                    // version exists.
                    if (m_sBaseVersion.Equals(string.Empty) ||
                        m_sBaseVersion.Equals(this.InstalledVersion) ||
                        Tools.getAllPatches(m_sProductCode).Count > 0 ||
                        m_sPatchCode.Equals(string.Empty))
                    {
                        // Download-only and other actions skip the platform requirement.
                        if (m_iParentActions == DownloadItemActions.DOWNLOAD_INSTALL || m_iParentActions == DownloadItemActions.INSTALL)
                        {
                            if (bIsInstalled)
                            {
                                fUsable = true;
                                m_lLog.WriteLogging(
                                    string.Format("Class: DownloadItem (IsUsable): compatible product found: \"{0}\" (package: \"{1}\")",
                                        sNeededPlatform,
                                        Name
                                    ),
                                    Logging.MessageType.Message,
                                    Logging.MessageLevel.Advanced);
                            }
                         }
                        else
                        {
                            fUsable = true;
                            m_lLog.WriteLogging(
                                    string.Format("Class: DownloadItem (IsUsable): compatible product found: \"{0}\" (package: \"{1}\")",
                                        sNeededPlatform,
                                        Name),
                                    Logging.MessageType.Message,
                                    Logging.MessageLevel.Advanced);
                        }
                    }
                }
                else
                {
                    m_lLog.WriteLogging(string.Format("Class: DownloadItem (IsUsable): Package: \"{0}\" is standallone!", Name), Logging.MessageType.Message, Logging.MessageLevel.Advanced);
                    if (this.m_iParentActions == DownloadItemActions.DOWNLOAD_INSTALL || m_iParentActions == DownloadItemActions.INSTALL)
                    {
                        // Only an install on a 32-bit operating system rejects an x64 package;
                        // downloads stay allowed.
                        if (!Environment.Is64BitOperatingSystem)
                        {
                            if (m_sTargetSystem.Equals(TARGET_SYSTEM_X64))
                                fUsable = false;
                        }
                    }
                }

                m_lLog.WriteLogging(string.Format("Class: DownloadItem (IsUsable): Result: \"{0}\" (package: \"{1}\")", fUsable, Name), Logging.MessageType.Message, Logging.MessageLevel.Advanced);
                // Language packages are only usable when their version is at least the installed
                // platform build, as computed once in ConstructorHelper_CheckInternalId.
                if (fUsable && this.IsLanguagePackage)
                    fUsable = m_bVersionEGAsInstalled;

                return fUsable;
            }
        }

        public string Name
        {
            get { return m_sName; }
        }

        /// <summary>
        /// Adds or removes the platform suffix for display: an x64 item has " (x64)" removed, so
        /// "Tool (x64)" shows as "Tool", while Win32 and x86 items get " (Win32)" or " (x86)"
        /// appended unless the name already contains that word.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (this.TargetSystem == TARGET_SYSTEM_X64)
                {
                    return m_sName.Replace(" (x64)", "");
                }
                else if(m_sTargetSystem == TARGET_SYSTEM_WIN32 && !m_sName.Contains(TARGET_SYSTEM_WIN32))
                {
                    return m_sName + " (Win32)";
                }
                else if (m_sTargetSystem == TARGET_SYSTEM_X86 && !m_sName.Contains(TARGET_SYSTEM_X86))
                {
                    return m_sName + " (x86)";
                }
                return m_sName;
            }
        }

        /// <summary>
        /// Average of the download and install percentages, rounded with Math.Round's default
        /// to-even rule: 100 and 25 give 62.5, shown as 62, while 100 and 15 give 57.5, shown as
        /// 58.
        /// </summary>
        public int NumericStatus
        {
            get
            {
                m_iStatus = (int)Math.Round((decimal)(m_iDownloadPercent + m_iInstallPercent)/2);
                return m_iStatus;
            }
        }

        public string ProductGroup
        {
            get { return m_sProductGroup; }
            set { m_sProductGroup = value; }
        }

        /// <summary>
        /// When no code was parsed, looks the name up in Products.Installed and adopts the first
        /// field only when the second equals this version and the third equals the target system;
        /// this needs the answer to have at least three "|" fields.
        /// </summary>
        public string ProductCode
        {
            get
            {
                if (m_sProductCode.Equals(string.Empty))
                {
                    string[] saInstallInfo = Products.Installed(m_sName).Split('|');
                    if (saInstallInfo[1] == m_sVersion && saInstallInfo[2] == m_sTargetSystem)
                        m_sProductCode = saInstallInfo[0];
                }
                return m_sProductCode;
            }
        }

        public string ProductCodesUsed
        {
            get { return m_sProductCodesUsed; }
        }

        /// <summary>
        /// Identity text "productcode;version;productcodesused", where empty parts still keep their
        /// separators.
        /// </summary>
        public string Id
        {
            get { return string.Format("{0};{1};{2}", m_sProductCode, m_sVersion, m_sProductCodesUsed); }
        }

        public string PatchCode
        {
            get { return m_sPatchCode; }
        }

        public string Size
        {
            get { return m_sSize; }
        }

        public string Status
        {
            set { m_sStatus = value; }
            get { return m_sStatus; }
        }

        /// <summary>
        /// For DOWNLOAD_INSTALL items every read moves the stored path into DownloadHelper's
        /// download folder, keeping only the file name. The field itself changes, so IsDownloaded,
        /// URI and later reads use the moved path from then on.
        /// </summary>
        public string TargetFile
        {
            set { m_sTargetFile = value; }
            get
            {
                if (ParentAction.Equals(DownloadItemActions.DOWNLOAD_INSTALL))
                    m_sTargetFile = Path.Combine(DownloadHelper.GetDownloadFolder(), Path.GetFileName(m_sTargetFile));
                return m_sTargetFile;
            }
        }

        public string TargetSystem
        {
            get { return m_sTargetSystem; }
        }

        /// <summary>
        /// Prefers the local target file when it exists with the expected size and either no
        /// checksum is known or the MD5 matches; an empty checksum is accepted here but not by
        /// IsDownloaded. Otherwise it returns the package path, which Uri requires to be absolute.
        /// </summary>
        public Uri URI
        {
            get
            {
                if (new FileInfo(m_sTargetFile).Exists && new FileInfo(m_sTargetFile).Length.Equals(m_lSize))
                {
                    if (m_sCheckSum.Equals(string.Empty))
                        return new Uri(m_sTargetFile);
                    if(m_sCheckSum.Equals(DownloadHelper.MD5(m_sTargetFile)))
                        return new Uri(m_sTargetFile);
                }
                return new Uri(m_sFullPath);
            }
        }

        public string Version
        {
            get { return m_sVersion; }
        }

        public string BaseVersion
        {
            get { return m_sBaseVersion; }
        }

        /// <summary>
        /// Expands placeholders in the info URL: {xml:Name} takes an Info value, {env:Name} an
        /// environment variable, {PackagePath} the target folder with a trailing backslash, and any
        /// other name a resource string in the description culture. A null value, such as an unset
        /// variable or an unknown resource, removes the placeholder, because string.Replace deletes
        /// on null. Unlike InterpreteDescription it has no substring options and parses
        /// m_sXmlContent only as XML text.
        /// </summary>
        public string InfoUrl
        {
            get
            {
                // The ":-_" part is a character range from colon to underscore, so uppercase
                // letters and several punctuation marks are allowed inside the braces besides the
                // listed ones.
                Regex regex = new Regex(@"\{([a-zA-Z0-9:-_\.;]{1,})\}");
                MatchCollection mc = regex.Matches(m_InfoUrl);
                string infoUrl = m_InfoUrl;

                foreach (Match m in mc)
                {
                    if (m.Groups[1].Value.StartsWith("xml:"))
                    {
                        string xmlRef = m.Groups[1].Value.Substring(4);
                        if (m_dictElements.ContainsKey(xmlRef))
                            infoUrl = infoUrl.Replace(m.Groups[0].Value, m_dictElements[xmlRef]);
                        else
                        {
                            XmlDocument descriptionFile = new XmlDocument();
                            descriptionFile.LoadXml(this.DescriptionFile);

                            // A missing key triggers a reload that caches each Info element up to
                            // the one whose name matches, ignoring case.
                            foreach (XmlNode node in descriptionFile.GetElementsByTagName("Info"))
                            {
                                if(!m_dictElements.ContainsKey(node.Attributes["Name"].Value))
                                    m_dictElements.Add(node.Attributes["Name"].Value, node.InnerText);
                                if (node.Attributes["Name"].Value.Equals(xmlRef, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    infoUrl = infoUrl.Replace(m.Groups[0].Value, m_dictElements[xmlRef]);
                                    break;
                                }
                            }
                        }
                    }
                    else if (m.Groups[1].Value.StartsWith("env:"))
                        infoUrl = infoUrl.Replace(m.Groups[0].Value, Environment.GetEnvironmentVariable(m.Groups[1].Value.Substring(4)));
                    else if (m.Groups[1].Value == "PackagePath")
                        infoUrl = infoUrl.Replace(m.Groups[0].Value, string.Format("{0}\\", m_sTargetPath));
                    else
                        infoUrl = infoUrl.Replace(m.Groups[0].Value, rm.GetString(m.Groups[1].Value, m_cultureInfoDescription));
                }
                return infoUrl;
            }
        }

        public bool CanUpdate
        {
            get
            {
                if (Path.GetExtension(m_sFullPath) == ".msp")
                    return false;
                int iDot = Version.LastIndexOf(".");
                if (iDot == -1)
                    return false;
                string sCheckVersion = Version.Substring(iDot + 1);

                iDot = InstalledVersion.LastIndexOf(".");
                if (iDot == -1 || InstalledVersion.Equals(" - "))
                    return false;
                string sInstalledVersion = InstalledVersion.Substring(iDot + 1);

                int iCheckVersion = 0;
                if (!int.TryParse(sCheckVersion, out iCheckVersion))
                    return false;

                int iInstalledVersion = 0;
                if (!int.TryParse(sInstalledVersion, out iInstalledVersion))
                    return false;

                return ((iCheckVersion >= iInstalledVersion) && (!m_sUpdateCall.Equals(String.Empty) || Extension.Equals(".msi", StringComparison.InvariantCultureIgnoreCase)));
            }
        }

        public bool StandAllone
        {
            get { return m_fStandallone; }
        }

        public bool Overridable
        {
            get { return m_fOverridable; }
        }

        public List<string> CheckForRunning
        {
            get { return m_slCheck4Running; }
        }

        public bool HelpInfoVisibility
        {
            get { return m_bHelpInfoVisibility; }
            set { m_bHelpInfoVisibility = value; }
        }

        public bool IsSelfUpdate
        {
            get { return m_bIsSelfUpdate; }
            set { m_bIsSelfUpdate = value; }
        }

        public string LocalPackage
        {
            set { m_sLocalPackage = value; }
            get { return m_sLocalPackage; }
        }

        public string InstallSource
        {
            set { m_sInstallSource = value; }
            get { return m_sInstallSource; }
        }

        public string FeatureCode
        {
            set { m_sFeatureCode = value; }
            get { return m_sFeatureCode; }
        }

        /// <summary>
        /// Copies this item's state into Target field by field. Cultures are cloned and the
        /// description dictionary gets a new instance, but the interpreted command arrays, version
        /// parts, running-process list and version filter are shared references. m_dictElements,
        /// m_sPackageName, the percentages and the product-language, install-source and uninstall
        /// fields are not assigned, so Target keeps its own values there.
        /// </summary>
        public void CopyTo(DownloadItem Target)
        {
            Target.m_cultureInfo = (CultureInfo)m_cultureInfo.Clone();
            Target.m_cultureInfoDescription = (CultureInfo)m_cultureInfoDescription.Clone();
            Target.m_fIsSelected = m_fIsSelected;
            Target.m_fIsEnabled = m_fIsEnabled;
            Target.m_fStandallone = m_fStandallone;
            Target.m_bHelpInfoVisibility = m_bHelpInfoVisibility;
            Target.m_bIsSelfUpdate = m_bIsSelfUpdate;
            Target.m_fOverridable = m_fOverridable;
            Target.m_iParentActions = m_iParentActions;
            Target.m_InstallationProcess = m_InstallationProcess;
            Target.m_sInstallationCall = m_sInstallationCall;
            Target.m_sInstallationCallInterpreted = m_sInstallationCallInterpreted;
            Target.m_sUpdateCall = m_sUpdateCall;
            Target.m_sUpdateCallInterpreted = m_sUpdateCallInterpreted;
            Target.m_saVersion = m_saVersion;
            Target.m_sMainVersion = m_sMainVersion;
            Target.m_slCheck4Running = m_slCheck4Running;

            // Target's status is recomputed from this item's action and state rather than copied:
            // download state for DOWNLOAD, installed state for the install actions, and the
            // current text otherwise.
            if (ParentAction == DownloadItemActions.DOWNLOAD)
            {
                if (IsDownloaded)
                    Target.m_sStatus = rm.GetString("IDS_Status_Downloaded", m_cultureInfo);
                else
                    Target.m_sStatus = rm.GetString("IDS_Status_NotDownloaded", m_cultureInfo);
            }
            else if ((ParentAction == DownloadItemActions.DOWNLOAD_INSTALL) || (ParentAction == DownloadItemActions.INSTALL))
            {
                if (IsInstalled(false))
                    Target.m_sStatus = rm.GetString("IDS_Status_Installed", m_cultureInfo);
                else
                    Target.m_sStatus = rm.GetString("IDS_Status_NotInstalled", m_cultureInfo);
            }
            else
                Target.m_sStatus = m_sStatus;

                        
            // A null or empty resource result falls back to the not-downloaded text.
            if (Target.m_sStatus == null || Target.m_sStatus == "")
                Target.m_sStatus = rm.GetString("IDS_Status_NotDownloaded", m_cultureInfo);


            Target.m_lSize = m_lSize;
            Target.m_sCheckSum = m_sCheckSum;
            Target.m_sCompanyName = m_sCompanyName;
            Target.m_sDescription = m_sDescription;
            Target.m_sDescriptionInterpreted = m_sDescriptionInterpreted;
            Target.ProductGroup = ProductGroup;
            Target.m_dictDescription = new Dictionary<CultureInfo, string>(m_dictDescription);
            Target.m_sFullPath = m_sFullPath;
            Target.m_sName = m_sName;
            Target.m_sProductCode = m_sProductCode;
            Target.m_sProductCodesUsed = m_sProductCodesUsed;
            Target.m_sPatchCode = m_sPatchCode;
            Target.m_sSize = m_sSize;
            Target.m_sTargetFile = m_sTargetFile;
            Target.m_sTargetPath = m_sTargetPath;
            Target.m_sTargetSystem = m_sTargetSystem;
            Target.m_sVersion = m_sVersion;
            Target.m_sBaseVersion = m_sBaseVersion;
            Target.m_sVersionFilter = m_sVersionFilter;
            Target.m_sXmlContent = m_sXmlContent;
            Target.m_InfoUrl = m_InfoUrl;
            Target.m_sLanguageId = m_sLanguageId;
            Target.m_sInternalId = m_sInternalId;
            Target.m_bLanguagePackage = m_bLanguagePackage;
            Target.m_bVersionEGAsInstalled = m_bVersionEGAsInstalled;
        }

        /// <summary>
        /// Used in log lines as "version name".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", m_sVersion, m_sName);
        }

        /// <summary>
        /// Removes an installed .msi product with MsiExec.exe /X "productcode" /qb and blocks until
        /// it exits. Nothing runs unless CanUpdate is true, and .msp packages or other extensions
        /// produce no command.
        /// </summary>
        public void Uninstall()
        {
            if (!this.CanUpdate)
                return;

            string sParam = string.Empty;
            switch (Path.GetExtension(m_sFullPath).ToLower())
            {
                case ".msi":
                    sParam = string.Format("/X {0} /qb", QuoteArgument(ProductCode));
                    break;
                case ".msp":
                    break;
            }

            if (!sParam.Equals(string.Empty))
                Process.Start("MsiExec.exe", sParam).WaitForExit();
        }

        /// <summary>
        /// Removes the patch with the stored uninstall string, or builds /I "productcode"
        /// MSIPATCHREMOVE="patchcode" /qb when none is stored, then blocks until msiexec exits.
        /// Reading ProductCode may run its name lookup here.
        /// </summary>
        public void UninstallPatch()
        {
            string sParam = m_sUninstallString;
            if (sParam.Equals(string.Empty))
                sParam = string.Format("/I {0} MSIPATCHREMOVE={1} /qb", QuoteArgument(ProductCode), QuoteArgument(PatchCode));

            // A stored string that begins with the program name, such as "MsiExec.exe /Xcode",
            // keeps only the text after its first space, since the program is passed to
            // Process.Start separately.
            if(sParam.StartsWith("msiexec", StringComparison.InvariantCultureIgnoreCase))
                sParam = sParam.Substring(sParam.IndexOf(' ') + 1);

            if (!sParam.Equals(string.Empty))
                Process.Start("MsiExec.exe", sParam).WaitForExit();
        }

        /// <summary>
        /// Strips embedded double quotes and wraps the value in quotes so it stays one msiexec
        /// argument; null becomes an empty quoted string.
        /// </summary>
        private static string QuoteArgument(string sValue)
        {
            return string.Format("\"{0}\"", (sValue ?? string.Empty).Replace("\"", string.Empty));
        }

        /// <summary>
        /// Single-text form; returns the first element, which is an empty string after any
        /// expansion error.
        /// </summary>
        public string InterpreteDescription(string Text)
        {
            return InterpreteDescription(Text, false)[0];
        }

        /// <summary>
        /// Expands brace placeholders. In command-line mode the text is first split at its first
        /// space into program and arguments, and each part is expanded separately. A name may carry
        /// ":a,b" or "~a,b", where a is the start offset and b the character count, defaulting to
        /// the rest: with a variable X holding "abcdef", {env:X:1,3} gives "bcd" and {env:X~2}
        /// gives "cdef". Any exception, such as an out-of-range offset, is logged and turns the
        /// result into one empty string, even in command-line mode.
        /// </summary>
        public string[] InterpreteDescription(string Text, bool bCommandLine)
        {
            string sResult = string.Empty;
            char[] delimiter = new char[] { ' ' };

            string[] sResults = new string[] { string.Empty };
            if (bCommandLine)
                sResults = Text.Split(delimiter, 2);
            else
                sResults[0] = Text;

            try
            {
                Regex regex = null;
                MatchCollection matches = null;
                for (int j = 0; j < sResults.Length; j++)
                {
                    // Variablen
                    regex = new Regex(@"\{([a-z,A-Z0-9:-_\.;~]+)\}");
                    matches = regex.Matches(sResults[j]);
                    foreach (Match m in matches)
                    {
                        if (m.Groups[1].Value.StartsWith("xml:"))
                        {
                            string xmlRef = m.Groups[1].Value.Substring(4);
                            int length = 0, start = -1;
                            // Only a positive index starts the options, so a separator at index 0
                            // is ignored; Int32.TryParse writes 0 on failure, so an unparsable
                            // count yields an empty replacement.
                            int lengthStartIndex = xmlRef.IndexOf(':');
                            if(lengthStartIndex<0)
                                lengthStartIndex = xmlRef.IndexOf('~');
                            if (lengthStartIndex > 0)
                            {
                                string[] lengthPars = xmlRef.Substring(lengthStartIndex + 1).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                if(lengthPars.Length>0)
                                    Int32.TryParse(lengthPars[0], out length);
                                if(lengthPars.Length>1)
                                    Int32.TryParse(lengthPars[1], out start);
                                xmlRef = xmlRef.Substring(0, lengthStartIndex);
                            }
                            // Known names come from the dictionary without touching the XML.
                            if (m_dictElements.ContainsKey(xmlRef))
                            {
                                if (start == -1)
                                    start = m_dictElements[xmlRef].Length - length;
                                sResults[j] = sResults[j].Replace(m.Groups[0].Value, m_dictElements[xmlRef].Substring(length, start));
                            }
                            else
                            {
                                // When Tools.IllegalPath does not reject the stored description as
                                // a path, it is read from that file as UTF-8; otherwise it is
                                // parsed as XML text.
                                string xml = this.DescriptionFile;
                                if (!Tools.IllegalPath(this.DescriptionFile))
                                {
                                    xml = File.ReadAllText(this.DescriptionFile, System.Text.Encoding.UTF8);
                                }
                                XmlDocument descriptionFile = new XmlDocument();
                                descriptionFile.LoadXml(xml);

                                foreach (XmlNode node in descriptionFile.GetElementsByTagName("Info"))
                                {
                                    // Info elements seen before the match are cached too; a name
                                    // with no matching element leaves the placeholder unchanged.
                                    if (!m_dictElements.ContainsKey(node.Attributes["Name"].Value))
                                        m_dictElements.Add(node.Attributes["Name"].Value, node.InnerText);
                                    if (node.Attributes["Name"].Value.Equals(xmlRef, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        if (start == -1)
                                            start = m_dictElements[xmlRef].Length - length;
                                        sResults[j] = sResults[j].Replace(m.Groups[0].Value, m_dictElements[xmlRef].Substring(length, start));
                                        break;
                                    }
                                }
                            }
                        }
                        else if (m.Groups[1].Value.StartsWith("env:"))
                        {
                            string envVar = m.Groups[1].Value.Substring(4);
                            int length = 0, start = -1;
                            int lengthStartIndex = envVar.IndexOf(':');
                            if(lengthStartIndex<0)
                                lengthStartIndex = envVar.IndexOf('~');
                            if (lengthStartIndex > 0)
                            {
                                string[] lengthPars = envVar.Substring(lengthStartIndex + 1).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                if(lengthPars.Length>0)
                                    Int32.TryParse(lengthPars[0], out length);
                                if(lengthPars.Length>1)
                                    Int32.TryParse(lengthPars[1], out start);
                                envVar = envVar.Substring(0, lengthStartIndex);
                            }

                            // An unset variable leaves the placeholder text in place.
                            string value = Environment.GetEnvironmentVariable(envVar);
                            if (value != null)
                            {
                                if(start==-1)
                                    start = value.Length - length;
                                sResults[j] = sResults[j].Replace(m.Groups[0].Value, value.Substring(length, start));
                            }
                        }
                        else 
                        {
                            string command = m.Groups[1].Value;
                            int length = 0, start = -1;
                            int lengthStartIndex = command.IndexOf(':');
                            if (lengthStartIndex < 0)
                                lengthStartIndex = command.IndexOf('~');
                            if (lengthStartIndex > 0)
                            {
                                string[] lengthPars = command.Substring(lengthStartIndex + 1).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                if (lengthPars.Length > 0)
                                    Int32.TryParse(lengthPars[0], out length);
                                if (lengthPars.Length > 1)
                                    Int32.TryParse(lengthPars[1], out start);
                                command = command.Substring(0, lengthStartIndex);
                            }

                            string value = string.Empty;
                            // Built-in names: ExtractionPath is the target folder joined with the
                            // target file name without extension plus a backslash, so target file
                            // setup.msi in C:\d gives C:\d\setup\; PackagePath is the target
                            // folder with a trailing backslash; Date, Time and DateTime use the
                            // current local time. Any other name is a resource lookup.
                            switch (command)
                            {
                                case "ExtractionPath":
                                    value = string.Format("{0}\\", Path.Combine(m_sTargetPath, Path.GetFileNameWithoutExtension(m_sTargetFile)));
                                    break;
                                case "PackagePath":
                                    value = string.Format("{0}\\", m_sTargetPath);
                                    break;
                                case "Date":
                                    value = DateTime.Now.ToString("yyyy-MM-dd");
                                    break;
                                case "Time":
                                    // hh is the 12-hour clock, and the dots avoid colons, which
                                    // Windows file names cannot contain.
                                    value = DateTime.Now.ToString("hh.mm.ss");
                                    break;
                                case "DateTime":
                                    value = DateTime.Now.ToString("yyyy-MM-dd_hh.mm.ss");
                                    break;
                                default:
                                    value = rm.GetString(command, m_cultureInfoDescription);
                                    break;
                            }

                            if (value != null)
                            {
                                if (start == -1)
                                    start = value.Length - length;
                                sResults[j] = sResults[j].Replace(m.Groups[0].Value, value.Substring(length, start));
                            }
                        }
                    }
                    
                    // Sonderfall Sprache
                    regex = new Regex(@"[a-z]{2}-[A-Z]{2}");
                    // Culture codes such as de-DE in the original Text are replaced by the
                    // resource IDS_Language_de_DE. regex.Replace substitutes every code in the
                    // part with that one name, so with several codes the first successful lookup
                    // replaces them all. A lookup that throws is retried with en-US, and a null
                    // result leaves the part unchanged.
                    matches = regex.Matches(Text);
                    if (matches.Count > 0)
                    {
                        for (int i = 0; i < matches.Count; i++)
                        {
                            string sLanguage = matches[i].Value.Replace("-", "_");
                            try
                            {
                                sResult = rm.GetString(string.Format("IDS_Language_{0}", sLanguage), m_cultureInfo);
                            }
                            catch
                            {
                                sResult = rm.GetString(string.Format("IDS_Language_{0}", sLanguage), new CultureInfo("en-US"));
                            }
                            if (sResult != null)
                                sResults[j] = regex.Replace(sResults[j], sResult);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Errors are logged with their stack trace and collapse the result to one empty
                // string.
                m_lLog.WriteLogging(Ex.ToString(), Logging.MessageType.Error, Logging.MessageLevel.Standard);
                sResults = new string[] { string.Empty };
            }

            return sResults;
        }

        /// <summary>
        /// Gives the target file a versioned name not yet taken and records it in the XML text. For
        /// C:\d\setup.msi and version 5.2 the first candidate is "setup 5.2.msi"; while that
        /// exists, the counter goes after the whole name: "setup 5.2.msi (1)", then "setup 5.2.msi
        /// (2)". A name already containing "(" is cut at its last "(" instead, so "tool (x64)
        /// 5.2.msi" next becomes "tool (1)". Errors return false.
        /// </summary>
        public bool RenameTargetFile()
        {
            try
            {
                string sFile = string.Format("{0} {1}.{2}",
                    Path.GetFileNameWithoutExtension(m_sTargetFile).TrimEnd('.'),
                    m_sVersion,
                    Path.GetExtension(m_sTargetFile).TrimStart('.'));

                int i = 0;
                do
                {
                    m_sTargetFile = Path.Combine(Path.GetDirectoryName(m_sTargetFile), sFile);
                    int index = sFile.LastIndexOf("(");
                    if (index > 0)
                        sFile = string.Format("{0}({1})", sFile.Substring(0, index), ++i);
                    else
                        sFile = string.Format("{0} ({1})", sFile, ++i);
                } while (File.Exists(m_sTargetFile));

                // The new file name goes into m_dictElements and, by text replacement of the
                // element's outer XML, into m_sXmlContent; both steps only happen when parsing
                // found a PackageName element, and m_sXmlContent must be XML text here.
                XmlDocument descriptionFile = new XmlDocument();
                descriptionFile.LoadXml(m_sXmlContent);

                if (m_dictElements.ContainsKey("PackageName"))
                {
                    m_dictElements["PackageName"] = Path.GetFileName(m_sTargetFile);
                    XmlNode node = descriptionFile.SelectSingleNode("//node()[@Name='PackageName']");
                    if (node != null)
                        m_sXmlContent = m_sXmlContent.Replace(node.OuterXml, node.OuterXml.Replace(node.InnerText, m_dictElements["PackageName"]));
                }
            }
            catch (Exception Ex)
            {
                m_lLog.WriteLogging(Ex.ToString(), Logging.MessageType.Error, Logging.MessageLevel.Standard);
                return false;
            }

            // True when no file exists at the chosen path, which the loop above ensures unless one
            // appeared in the meantime.
            return !File.Exists(m_sTargetFile);
        }

        public bool IsVersionGreater(string sCheckingVersion, List<InstalledPlatform> installedPlatforms)
        {
            bool fIsVersionGreater = false;
            string[] saCheckingVersion = sCheckingVersion.Split('.');
            if (saCheckingVersion.Length > 3 && installedPlatforms != null)
            {
                string sCheckingMainVersion = string.Format("{0}.{1}.{2}", saCheckingVersion[0], saCheckingVersion[1], saCheckingVersion[2]);
                foreach (InstalledPlatform installedPlatform in installedPlatforms)
                    if (installedPlatform.m_sMainVersion == sCheckingMainVersion)
                        if(Convert.ToUInt64(saCheckingVersion[3]) > installedPlatform.m_uiBuild)
                        {
                            fIsVersionGreater = true;
                            break;
                        }
            }
            return fIsVersionGreater;
        }

        public bool IsVersionEqualGreater(string sCheckingVersion, List<InstalledPlatform> installedPlatforms)
        {
            bool fIsVersionGreater = false;
            string[] saCheckingVersion = sCheckingVersion.Split('.');
            if (saCheckingVersion.Length > 3 && installedPlatforms != null)
            {
                string sCheckingMainVersion = string.Format("{0}.{1}.{2}", saCheckingVersion[0], saCheckingVersion[1], saCheckingVersion[2]);
                foreach (InstalledPlatform installedPlatform in installedPlatforms)
                    if (installedPlatform.m_sMainVersion == sCheckingMainVersion)
                        if (Convert.ToUInt64(saCheckingVersion[3]) >= installedPlatform.m_uiBuild)
                        {
                            fIsVersionGreater = true;
                            break;
                        }
            }
            return fIsVersionGreater;
        }
        public bool IsVersionGreater(string sCheckingVersion, string sInstalledVersion)
        {
            bool fIsVersionGreater = false;
            Version checkingVersion, installedVersion;
            if (System.Version.TryParse(sCheckingVersion, out checkingVersion) && System.Version.TryParse(sInstalledVersion, out installedVersion))
                if (installedVersion.Major == checkingVersion.Major && installedVersion.Minor == checkingVersion.Minor)
                    if (installedVersion.Build < checkingVersion.Build || (installedVersion.Build == checkingVersion.Build && installedVersion.Revision < checkingVersion.Revision))
                        fIsVersionGreater = true;
            return fIsVersionGreater;
        }

        /// <summary>
        /// Same rule with equal revisions also accepted, so identical versions give true;
        /// ConstructorHelper_CheckVersion uses it to accept packages not older than the installed
        /// one.
        /// </summary>
        public bool IsVersionEqualGreater(string sCheckingVersion, string sInstalledVersion)
        {
            bool fIsVersionGreater = false;
            Version checkingVersion, installedVersion;
            if (System.Version.TryParse(sCheckingVersion, out checkingVersion) && System.Version.TryParse(sInstalledVersion, out installedVersion))
                if (installedVersion.Major == checkingVersion.Major && installedVersion.Minor == checkingVersion.Minor)
                    if (installedVersion.Build < checkingVersion.Build || (installedVersion.Build == checkingVersion.Build && installedVersion.Revision <= checkingVersion.Revision))
                        fIsVersionGreater = true;
            return fIsVersionGreater;
        }

        #region Constructor Helper Methods
        /// <summary>
        /// Reads every Info element that has a Name attribute into m_dictElements and maps known
        /// names to fields. Dictionary.Add throws on a repeated name, and the catch below then ends
        /// parsing with the fields read so far; text that does not parse leaves all fields at their
        /// defaults. Only the exception message is logged.
        /// </summary>
        void ConstructorHelper_ParseXML(string SourcePath, string localFile, List<InstalledPlatform> installedPlatforms)
        {
            // XML-Beschreibungsdatei auslesen
            XmlDocument xmlDescriptionFile = new XmlDocument();
            try
            {
                xmlDescriptionFile.LoadXml(localFile);
                foreach (XmlNode node in xmlDescriptionFile.GetElementsByTagName("Info"))
                {
                    if (node.Attributes["Name"] != null)
                    {
                        m_dictElements.Add(node.Attributes["Name"].Value, node.InnerText);
                        XmlNode LanguageNode;

                        string attrName = node.Attributes["Name"].Value;
                        switch (attrName)
                        {
                            // Product always wins over ProductGroup: Product overwrites the group,
                            // while ProductGroup only fills it while still empty, whatever their
                            // order.
                            case "Product":
                                ProductGroup = node.InnerText;
                                break;
                            case "ProductGroup":
                                if (!ProductGroup.Equals(string.Empty)) break;
                                ProductGroup = node.InnerText;
                                break;
                            case "ProductName":
                                m_sName = node.InnerText;
                                break;
                            case "PackageName":
                                m_sPackageName = node.InnerText;
                                break;
                            case "ProductCode":
                                m_sProductCode = node.InnerText;
                                break;
                            case "ProductCodesUsed":
                                m_sProductCodesUsed = node.InnerText;
                                break;
                            // Both names set the same field, so the later element wins; the
                            // company names below behave the same way.
                            case "PatchCode":
                            case "PatchGUID":
                                m_sPatchCode = node.InnerText;
                                break;
                            case "TargetSystem":
                                m_sTargetSystem = node.InnerText;
                                break;
                            case "CompanyName":
                            case "CompanyLong":
                                m_sCompanyName = node.InnerText;
                                break;
                            case "InfoUrl":
                                m_InfoUrl = node.InnerText;
                                break;
                            case "ProductVersion":
                                m_sVersion = node.InnerText;
                                break;
                            case "BaseVersion":
                                m_sBaseVersion = node.InnerText;
                                break;
                            case "LanguageId":
                            case "ProductLanguage":
                                // A numeric value is read as a Windows culture id, so 1033 becomes
                                // en-US, and an unknown id throws and ends parsing; other text is
                                // kept as given. Only a LanguageId element also sets
                                // m_sLanguageId.
                                int iCultureInfo = -1;
                                if (Int32.TryParse(node.InnerText, out iCultureInfo))
                                {
                                    m_sProductLanguage = CultureInfo.GetCultureInfo(iCultureInfo).Name;
                                }
                                else
                                    m_sProductLanguage = node.InnerText;
                                if (node.Attributes["Name"].Value == "LanguageId")
                                    m_sLanguageId = node.InnerText.Trim();
                                break;
                            case "InternalId":
                                m_sInternalId = node.InnerText;
                                break;
                            case "CheckSum":
                                m_sCheckSum = node.InnerText;
                                break;
                            // FileSize always sets the size, while the other three names only
                            // apply while the size is still 0. The last semicolon-separated value
                            // is used, so "1024;2048" gives 2048, and an unparsable value sets the
                            // size to 0.
                            case "FileSize":
                            case "MsiSize":
                            case "PackageSize":
                            case "Size":
                                if (!node.Attributes["Name"].Value.Equals("FileSize") && m_lSize != 0)
                                    break;
                                string[] sValues = node.InnerText.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                if (sValues.Length == 0)
                                    break;
                                Int64.TryParse(sValues[sValues.Length - 1], out m_lSize);
                                break;
                            case "Check4Running":
                            case "CheckForRunning":
                                m_slCheck4Running.AddRange(node.InnerText.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
                                break;
                            case "Command":
                                m_sInstallationCall = node.InnerText;
                                break;
                            case "UpdateCommand":
                                m_sUpdateCall = node.InnerText;
                                break;
                            // Picks the description attribute for the UI culture, then en-US, then
                            // the first attribute whose name contains a culture code, with the
                            // element text as fallback. A non-empty Language attribute finally
                            // decides the culture used for resource placeholders.
                            case "Description":
                                if (node.Attributes[m_cultureInfo.Name] != null)
                                {
                                    m_sDescription = node.Attributes[m_cultureInfo.Name].Value;
                                    m_cultureInfoDescription = m_cultureInfo;
                                }
                                else if (node.Attributes["en-US"] != null)
                                {
                                    m_sDescription = node.Attributes["en-US"].Value;
                                    m_cultureInfoDescription = new CultureInfo("en-US");
                                }
                                else
                                {
                                    foreach (XmlNode item in node.Attributes)
                                    {
                                        Regex regex = new Regex(@"[a-z]{2}-[A-Z]{2}");
                                        if (regex.Match(item.Name).Success)
                                        {
                                            m_sDescription = item.Value;
                                            m_cultureInfoDescription = new CultureInfo(item.Name);
                                            break;
                                        }
                                    }
                                }
                                if (m_sDescription.Equals(string.Empty))
                                    m_sDescription = node.InnerText;

                                LanguageNode = node.Attributes.GetNamedItem("Language");
                                if (LanguageNode == null)
                                    break;
                                if (LanguageNode.Value.Equals(string.Empty))
                                    break;

                                m_cultureInfoDescription = new CultureInfo(LanguageNode.Value);
                                break;
                            case "StandAllone":
                                m_fStandallone = false;
                                bool.TryParse(node.InnerText, out m_fStandallone);
                                break;
                            case "Overridable":
                                m_fOverridable = false;
                                bool.TryParse(node.InnerText, out m_fOverridable);
                                break;
                        }
                    }
                }

                // TargetFile is still empty at this point, so the log shows an empty target.
                if (m_dictElements.Count == 0)
                    m_lLog.WriteLogging(
                        string.Format("No package information found!\r\nSource: \"{0}\"\r\nTarget: \"{1}\"",
                            SourcePath,
                            TargetFile),
                        Logging.MessageType.Error,
                        Logging.MessageLevel.Advanced);
            }
            catch (Exception Ex)
            {
                m_lLog.WriteLogging(Ex.Message, Logging.MessageType.Error, Logging.MessageLevel.Advanced);
            }
        }

        /// <summary>
        /// Marks a language package when the language id occurs in the internal id and the text
        /// before its first occurrence is exactly "30", so internal id 30123 with language id 123
        /// qualifies. Only then is the version compared with the installed platforms. Errors are
        /// logged and leave the item as a normal package.
        /// </summary>
        void ConstructorHelper_CheckInternalId(List<InstalledPlatform> installedPlatforms)
        {
            try
            {
                if (m_sInternalId != null && m_sLanguageId != null)
                {
                    int iPos = m_sInternalId.IndexOf(m_sLanguageId);
                    if (iPos != -1 && m_sInternalId.Substring(0, iPos) == "30")
                    {
                        m_bLanguagePackage = true;
                        m_bVersionEGAsInstalled = IsVersionEqualGreater(m_sVersion, installedPlatforms);
                    }
                }
            }
            catch (Exception Ex)
            {
                m_lLog.WriteLogging(Ex.Message, Logging.MessageType.Error, Logging.MessageLevel.Advanced);
            }

        }

        /// <summary>
        /// Builds m_sFullPath from the source location. A source ending in "/" is used as it is. A
        /// path with a backslash after its first character is taken as a file when it exists,
        /// giving its path with the package extension, so C:\p\tool.xml becomes C:\p\tool.msi for
        /// package tool.msi; otherwise it is a folder joined with the URL-decoded package name.
        /// Both cases set m_sTargetPath. Any other source, such as a URL ending in tool.xml, gets
        /// the package extension.
        /// </summary>
        bool ConstructorHelper_CheckDownloadPath(string SourcePath)
        {
            string sFile = SourcePath;
            string sFullPath = string.Empty;
            if (!(Path.IsPathRooted(sFullPath) || sFullPath.StartsWith("http")))
            {
                if (SourcePath.EndsWith("/") || sFullPath.StartsWith("/"))
                    sFullPath = string.Format("{0}{1}", SourcePath, sFullPath);
                else if (SourcePath.IndexOf("\\") > 0)
                {
                    if (!m_sPackageName.Equals(string.Empty))
                        if (File.Exists(SourcePath))
                        {
                            sFullPath = Path.ChangeExtension(SourcePath, Path.GetExtension(m_sPackageName));
                            m_sTargetPath = Path.GetDirectoryName(SourcePath);
                        }
                        else
                        {
                            sFullPath = string.Format("{0}\\{1}", SourcePath, HttpUtility.UrlDecode(m_sPackageName));
                            m_sTargetPath = SourcePath;
                        }
                }
                else if (sFullPath.Equals(string.Empty))
                    sFullPath = Path.ChangeExtension(SourcePath, Path.GetExtension(m_sPackageName));
                else
                {
                    sFullPath = string.Format("{0}/{1}", SourcePath, sFullPath);
                }
            }
            // Fails only when both the source and the resolved path are empty.
            if (sFile.Equals(string.Empty) && sFullPath.Equals(string.Empty))
            {
                m_lSize = 0;
                m_lLog.WriteLogging("file name and download path are empty", Logging.MessageType.Message, Logging.MessageLevel.Advanced);
                return false;
            }

            // Otherwise the file name inside the source is swapped for the package name.
            if (sFullPath.Equals(string.Empty))
                sFullPath = sFile.Replace(Path.GetFileName(sFile), m_sPackageName);

            // For a local package with no known size and no file at the resolved path, three
            // alternatives are probed in order: the source with .xml replaced by .msi,
            // "<ProductName>.msp" beside the source (which also becomes the package name), and the
            // source with .xml replaced by .msp. The first with a non-zero size is kept; if none
            // has one, the item is rejected.
            if (m_lSize == 0 && new Uri(sFullPath).Scheme.Equals("file") && DownloadHelper.FileSize(sFullPath) == 0)
            {
                sFullPath = sFile.Replace(".xml", ".msi");
                if (DownloadHelper.FileSize(sFullPath) == 0)
                {
                    m_sPackageName = string.Format("{0}.msp", m_sName);
                    sFullPath = sFile.Replace(Path.GetFileName(sFile), m_sPackageName);
                    if (DownloadHelper.FileSize(sFullPath) == 0)
                    {
                        sFullPath = sFile.Replace(".xml", ".msp");
                        if (DownloadHelper.FileSize(sFullPath) == 0)
                        {
                            m_lSize = 0;
                            m_lLog.WriteLogging(string.Format("Size of \"{0}\" is 0 Byte!", sFullPath), Logging.MessageType.Warning, Logging.MessageLevel.Advanced);
                            return false;
                        }
                    }
                }
            }

            // Without a ProductName element the name comes from the source file name, for example
            // tool from C:\p\tool.xml.
            if (m_sName.Equals(string.Empty))
                m_sName = Path.GetFileNameWithoutExtension(sFile);

            m_sFullPath = sFullPath;

            return true;
        }

        /// <summary>
        /// Checks the package version against the version filter. An exact entry match passes.
        /// Otherwise DOWNLOAD, INSTALL and the enum's zero value pass regardless, and each filter
        /// entry can also pass the package: license packages when any installed version was found,
        /// others when the entry equals the version by Products.IsEqual and nothing is installed or
        /// the package is at least the installed version. An empty filter thus rejects items with
        /// other actions.
        /// </summary>
        bool ConstructorHelper_CheckVersion()
        {
            // InstalledVersion fills m_saVersion and m_sMainVersion itself when the name is set,
            // so the version needs at least three parts already here.
            string sInstalledVersion = this.InstalledVersion;

            // Prüfen, ob gewünschte Version auch in die Updatliste passt.
            string sFilter = string.Empty;
            // The joined filter, for example "5.2 || 5.3", is only used in log messages.
            foreach (string sVersion in m_sVersionFilter)
            {
                if (sFilter != String.Empty)
                    sFilter += " || ";
                sFilter += sVersion;
            }
            if (m_sVersionFilter.Contains(m_sVersion))
                m_lLog.WriteLogging(string.Format("Class: DownloadItem (Constructor): version filter \"{0}\" exactly matches filter \"{1}\" (package: \"{2}\")", sFilter, m_sVersion, m_sPackageName), Logging.MessageType.Message, Logging.MessageLevel.Advanced);
            else
            {
                bool fMatches = false;
                // die Versionsinformation im Falle Download muss nicht gecheckt werden
                if (m_iParentActions == DownloadItemActions.DOWNLOAD || m_iParentActions ==  DownloadItemActions.INSTALL   || m_iParentActions == 0)
                    fMatches = true;
                foreach (string sVersion in m_sVersionFilter)
                {
                    if (this.IsLicense)
                    {
                        if (sInstalledVersion != " - ")
                            fMatches = true;
                    }
                    else if (Products.IsEqual(sVersion, m_sVersion))
                        if (sInstalledVersion == " - " || IsVersionEqualGreater(m_sVersion, sInstalledVersion))
                            fMatches = true;
                }

                if (!fMatches)
                {
                    m_lSize = 0;
                    m_lLog.WriteLogging(string.Format("Class: DownloadItem (Constructor): version filter \"{0}\" does not match filter \"{1}\" (package: \"{2}\")", sFilter, m_sVersion, m_sPackageName), Logging.MessageType.Message, Logging.MessageLevel.Advanced);
                    return false;
                }
                else
                    m_lLog.WriteLogging(string.Format("Class: DownloadItem (Constructor): version \"{0}\" is valid: \"{1}\". (package: \"{2}\")", m_sVersion, fMatches, m_sPackageName), Logging.MessageType.Message, Logging.MessageLevel.Advanced);
            }
            m_saVersion = m_sVersion.Split('.');
            m_sMainVersion = string.Format("{0}.{1}.{2}", m_saVersion[0], m_saVersion[1], m_saVersion[2]);

            return true;
        }

        /// <summary>
        /// Passes when no product filter is given, the package has no group, the group equals the
        /// filter ignoring case, or the group is one of the two fixed names DownloadManager and
        /// SetupManager; otherwise the item is rejected with size 0.
        /// </summary>
        bool ConstructorHelper_CheckProductGroup(string sProductFilter)
        {
            if (sProductFilter.Equals(string.Empty) ||
            ProductGroup.Equals(string.Empty) ||
            ProductGroup.Equals(sProductFilter, StringComparison.InvariantCultureIgnoreCase) ||
            ProductGroup.Equals("DownloadManager", StringComparison.InvariantCultureIgnoreCase) ||
                ProductGroup.Equals("SetupManager", StringComparison.InvariantCultureIgnoreCase))
            {
                m_lLog.WriteLogging(string.Format("Class: DownloadItem (Constructor): product filter \"{0}\" matches product group \"{1}\" (package: \"{2}\")", sProductFilter, ProductGroup, m_sPackageName), Logging.MessageType.Message, Logging.MessageLevel.Advanced);
            }
            else
            {
                m_lSize = 0;
                m_lLog.WriteLogging(string.Format("Class: DownloadItem (Constructor): product filter \"{0}\" does not match product group \"{1}\" (package: \"{2}\")", sProductFilter, ProductGroup, m_sPackageName), Logging.MessageType.Message, Logging.MessageLevel.Advanced);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Falls back to a fixed company name when the XML gave none.
        /// </summary>
        void ConstructorHelper_CheckCompanyName()
        {
            if (m_sCompanyName.Equals(string.Empty))
                m_sCompanyName = "QUADATO GmbH & Co. KG";
        }

        /// <summary>
        /// Defaults the package name to "&lt;name&gt;.msi"; this runs after the package path was
        /// resolved, so it does not change m_sFullPath.
        /// </summary>
        void ConstructorHelper_CheckPackageName()
        {
            if (m_sPackageName.Equals(string.Empty))
                m_sPackageName = string.Format("{0}.msi", m_sName);
        }

        /// <summary>
        /// Asks DownloadHelper for the size when the XML gave none and rejects a size of 0. Size
        /// holds megabytes with one decimal, rounded to even and formatted in the current culture:
        /// 5,505,024 bytes are 5.25 MB and show as 5.2.
        /// </summary>
        bool ConstructorHelper_CheckFileSize()
        {
            if (m_lSize == 0)
                m_lSize = DownloadHelper.FileSize(m_sFullPath);
            if (m_lSize == 0)
            {
                m_lLog.WriteLogging(string.Format("Size of \"{0}\" is 0 Byte!", m_sFullPath), Logging.MessageType.Warning, Logging.MessageLevel.Advanced);
                return false;
            }
            m_sSize = Math.Round((double)m_lSize / 1024 / 1024, 1, MidpointRounding.ToEven).ToString();
            return true;
        }

        /// <summary>
        /// Stores the target folder and derives the local target file name from the package path. A
        /// folder that Tools.IllegalPath rejects shows a blocking error message box and rejects the
        /// item. For a URL with a query the name is the text after "file=", so a query holding
        /// file=tool%20v2.msi saves as tool v2.msi; other URLs and local paths use their last path
        /// segment, URL-decoded.
        /// </summary>
        bool ConstructorHelper_CheckTargetPath(string TargetPath)
        {
            m_sTargetPath = TargetPath;
            if (Tools.IllegalPath(TargetPath))
            {
                string sMessage = string.Format("{0}: Illegal character(s) in \"{1}\" detected!", m_sName, m_sTargetPath);
                MessageBox.Show(sMessage, Path.GetFileNameWithoutExtension(Application.ExecutablePath), MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_lLog.WriteLogging(sMessage, Logging.MessageType.Error, Logging.MessageLevel.Advanced);
                m_lSize = 0;
                return false;
            }

            Uri ToDwnlUri = new Uri(m_sFullPath);
            if (!ToDwnlUri.Scheme.Equals("file"))
            {
                if (m_sFullPath.IndexOf("?") > -1)
                    m_sTargetFile = Path.Combine(TargetPath, DecodedFileName(m_sFullPath.Substring(m_sFullPath.IndexOf("file=") + 5)));
                else
                    m_sTargetFile = Path.Combine(TargetPath, DecodedFileName(Path.GetFileName(ToDwnlUri.LocalPath)));

            }
            else
                m_sTargetFile = Path.Combine(TargetPath, DecodedFileName(Path.GetFileName(m_sFullPath)));
            m_sTargetFile = Path.Combine(Path.GetDirectoryName(m_sTargetFile), string.Format("{0}{1}", Path.GetFileNameWithoutExtension(m_sTargetFile), Path.GetExtension(m_sTargetFile)));
            return true;
        }

        /// <summary>
        /// URL-decodes and then keeps only the final path segment, so an encoded name such as
        /// a%2Fb.msi ends up as b.msi.
        /// </summary>
        private static string DecodedFileName(string sName)
        {
            return Path.GetFileName(HttpUtility.UrlDecode(sName));
        }

        /// <summary>
        /// Sets initial percentages and status text. For DOWNLOAD the checksum-verified
        /// IsDownloaded decides; for the other actions IsInstalled on the cached product list
        /// decides, and download is shown as 100 whenever the target file exists, without checking
        /// its content.
        /// </summary>
        void ConstructorHelper_InitDownloadAndInstallStatus()
        {
            FileInfo fileInfo = new FileInfo(m_sTargetFile);

            if (m_iParentActions == DownloadItemActions.DOWNLOAD)
            {
                if (IsDownloaded)
                {
                    m_iDownloadPercent = 100;
                    m_sStatus = rm.GetString("IDS_Status_Downloaded", m_cultureInfo);
                }
                else
                {
                    m_iDownloadPercent = 0;
                    m_sStatus = rm.GetString("IDS_Status_NotDownloaded", m_cultureInfo);
                }
            }
            else
            {
                if (IsInstalled(false))
                {
                    if (Path.GetExtension(m_sFullPath).ToLower() == ".msp")
                    {
                        var patchList = Tools.getAllPatches(m_sProductCode);
                        if (!patchList.Contains(m_sPatchCode))
                        {
                            m_iInstallPercent = 0;
                            m_sStatus = rm.GetString("IDS_Status_NotInstalled", m_cultureInfo);
                        }
                        else
                        {
                            m_iInstallPercent = 100;
                            m_sStatus = rm.GetString("IDS_Status_Installed", m_cultureInfo);
                            if (fileInfo.Exists)
                            {
                                m_iDownloadPercent = 100;
                            }
                        }
                    }
                    else
                    {
                        m_iInstallPercent = 100;
                        m_sStatus = rm.GetString("IDS_Status_Installed", m_cultureInfo);
                        if (fileInfo.Exists)
                        {
                            m_iDownloadPercent = 100;
                        }

                    }
                }
                else
                {
                    m_iDownloadPercent = 0;
                    m_iInstallPercent = 0;
                    m_sStatus = rm.GetString("IDS_Status_NotInstalled", m_cultureInfo);
                }
            }

            // An empty resource text falls back to the not-installed text.
            if (m_sStatus == string.Empty)
                m_sStatus = rm.GetString("IDS_Status_NotInstalled", m_cultureInfo);
        }

        /// <summary>
        /// For INSTALL items from a local source whose package is not yet at the target file,
        /// m_sTargetPath points at the source package file itself, so {PackagePath} then expands to
        /// that file path plus a backslash. Afterwards any target system other than x64, including
        /// x86 or none, becomes Win32.
        /// </summary>
        void ConstructorHelper_CheckTargetPathAndTargetSystem()
        {
            if (m_iParentActions == DownloadItemActions.INSTALL)
                if (new Uri(m_sFullPath).Scheme.Equals("file"))
                    if (!File.Exists(m_sTargetFile) && File.Exists(m_sFullPath))
                        m_sTargetPath = m_sFullPath;

            if (m_sTargetSystem != TARGET_SYSTEM_X64)
                m_sTargetSystem = TARGET_SYSTEM_WIN32;

        }

        /// <summary>
        /// Without a Command element the item installs with msiexec using the quoted target file,
        /// INSTALLLEVEL 999 and basic UI (/qb); InstallationCall later splits this at its first
        /// space.
        /// </summary>
        void ConstructorHelper_CheckInstallationCall()
        {
            if (m_sInstallationCall.Equals(string.Empty))
                m_sInstallationCall = string.Format("msiexec /i \"{0}\"  INSTALLLEVEL=\"999\" /qb", m_sTargetFile);
        }

        #endregion
    }
}
