/*
 * Code-behind for a window that lists downloadable or installable packages and then downloads,
 * installs or removes patches for the ones the user selects. At load it reads saved settings and
 * command-line arguments to choose a mode, to build the server query and to set the proxy. One
 * BackgroundWorker then runs either INITIALIZE, which rebuilds the source lists, or the chosen
 * action on the current list. Filtered copies of the source lists are poured into a current list
 * that the view is bound to. Work running on other threads reports back through
 * doInitProgressFromThread, doSetCurrentStepFromThread and doUpdateFromThread, which post onto the
 * window's dispatcher. Controls are disabled while work runs and are enabled again when the worker
 * completes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Timers;
using System.IO;
using System.ComponentModel;
using System.Globalization;
using Quadato.Installer.Configurations;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;

namespace eDownloadManager
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region member

        /// <summary>
        /// The worker used both for INITIALIZE and for the selected action. Its argument is either
        /// a DownloadItemActions value or a DownloadHelper whose items are copied into the current
        /// list (see worker_DoWork).
        /// </summary>
        private readonly BackgroundWorker worker = new BackgroundWorker();
        private readonly BackgroundWorker worker_local = new BackgroundWorker();

        /// <summary>
        /// List read from the configured download source during INITIALIZE whenever the
        /// install-from-folder option is not checked. A fresh instance replaces it each time, so no
        /// other code should keep a reference to an older one.
        /// </summary>
        DownloadHelper m_quadatoDownloadList = null;
        /// <summary>
        /// List read from the install folder, which serves as both source and target, when
        /// INITIALIZE runs with the install-from-folder option checked.
        /// </summary>
        DownloadHelper m_localDownloadList = null;
        /// <summary>
        /// The list the view shows. The constructor creates it and nothing else assigns it; it is
        /// only cleared and refilled through CopyTo, so the DataContext binding to its Items keeps
        /// pointing at live data.
        /// </summary>
        DownloadHelper m_currentDownloadList = null;
        /// <summary>
        /// List of removable patches. Every INITIALIZE rebuilds it through initRemovePatchList, and
        /// in remove-patch mode OnItemsInitialized copies it into the current list.
        /// </summary>
        DownloadHelper m_removepatchDownloadList = null;

        System.Windows.Forms.FolderBrowserDialog dlg_FolderBrowser = new System.Windows.Forms.FolderBrowserDialog();

        /// <summary>
        /// Version strings used as the filter when a source list is copied into the current list.
        /// ExecuteUpdateComponents rebuilds it for each mode and SetCommandlineFilter extends it.
        /// In DOWNLOAD mode the copy uses Products.GetInstalledInfos() in its place.
        /// </summary>
        StringCollection m_VersionFilter = new StringCollection();

        ProxyHelper m_ProxySettings = null;

        /// <summary>
        /// Set when the worker completes, from the Errors flags of the current and server lists.
        /// SetStatusText uses it to choose the error texts over the normal ones.
        /// </summary>
        bool m_bErrorsOccured;
        /// <summary>
        /// False while an action is pending or running; DisableControls and each action case clear
        /// it. It turns true only after CopyItems, InstallItems or RemovePatch returns. INITIALIZE
        /// never sets it, so SetStatusText shows item counts after a reload and the done text after
        /// an action.
        /// </summary>
        bool m_Done;

        /// <summary>
        /// Dispatcher of the thread that built the window, captured in the constructor. Progress
        /// callbacks from worker threads post their updates through it.
        /// </summary>
        private System.Windows.Threading.Dispatcher m_MainWndDispatcher;

        #region Sorting
        /// <summary>
        /// Header currently sorted by and its arrow adorner. Both are null when no column is
        /// sorted; OnListViewHeaderClick cycles them through ascending, descending and off.
        /// </summary>
        private GridViewColumnHeader _CurSortCol = null;
        private SortAdorner _CurAdorner = null;
        #endregion Sorting

        /// <summary>
        /// Mode last chosen by SetDownload, SetDownloadAndInstall, SetInstall or SetRemovePatch.
        /// Those methods clear the current list only when this value changes, so choosing the same
        /// mode again keeps the shown items.
        /// </summary>
        DownloadItemActions m_diaCurrentAction = DownloadItemActions.NONE;

        /// <summary>
        /// Bound as the DataContext of ActionProgress. The progress methods change its value and
        /// maximum rather than touching the bar itself.
        /// </summary>
        private ProgressInfo progressinfo = new ProgressInfo();
        private string s_DownloadFolder = "";
        private string s_InstallFolder = "";


        /// <summary>
        /// Target-system filter taken from the /target argument and passed to CopyTo.
        /// OnItemsInitialized resets it to empty after the first non-remove-patch copy, so later
        /// refreshes no longer pass the argument's target.
        /// </summary>
        public string m_sTargetSystem = String.Empty;

        /// <summary>
        /// Arguments keyed by name without the slash, for example "action", "version", "dir" or
        /// "proxyport". OnItemsInitialized clears the dictionary at its end, so the arguments only
        /// shape the first load.
        /// </summary>
        public Dictionary<string, string> m_commandlineArgs = new Dictionary<string, string>();

        Logging m_lLog;
        public AutoUpdateInfo autoUpdateInfo = new AutoUpdateInfo();

        public string m_sTitle = "";
        /// <summary>
        /// Installed language packs, used by IsLanguageToInstall. When this is null, no language
        /// package counts as one to install.
        /// </summary>
        private List<InstalledLanguage> m_installedLangueges = null;
        public List<InstalledPlatform> m_installedPlatforms = null;
        /// <summary>
        /// Culture used for every resource lookup. The constructor may replace it with the culture
        /// that the language tables map the UI culture to.
        /// </summary>
        private System.Globalization.CultureInfo m_cultureInfo = System.Globalization.CultureInfo.CurrentUICulture;

        /// <summary>
        /// Looks up the localized status and dialog strings by id, always with m_cultureInfo.
        /// </summary>
        System.Resources.ResourceManager rm = new System.Resources.ResourceManager("eDownloadManager.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
        #endregion

        #region ctor
        /// <summary>
        /// The four lists need this window as owner and must exist before any handler runs.
        /// InitializeComponent must come before the dispatcher capture, the DataContext assignments
        /// and SetGuiTheme, because those touch named controls and resources.
        /// </summary>
        public MainWindow(Dictionary<string, string> commandlineArgs,List<InstalledLanguage> installedLanguage, List<InstalledPlatform> installedPlatforms, Logging Protocol)
        {
            m_lLog = Protocol;
            m_installedLangueges = installedLanguage;
            m_installedPlatforms = installedPlatforms;
            m_commandlineArgs = commandlineArgs;
            m_quadatoDownloadList = new DownloadHelper(this);
            m_localDownloadList = new DownloadHelper(this);
            m_currentDownloadList = new DownloadHelper(this);
            m_removepatchDownloadList = new DownloadHelper(this);

            m_ProxySettings = new ProxyHelper();

            InitializeComponent();
            // The constructor runs on the UI thread, so the current dispatcher here is the one
            // that owns the window's controls.
            m_MainWndDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            this.worker.WorkerSupportsCancellation = true;
            this.worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            this.worker.WorkerReportsProgress = true;

            this.ActionProgress.DataContext = this.progressinfo;
            // Binds the window to the Items collection object of the current list. Because that
            // list is never replaced, clearing and refilling it is enough for the view to follow.
            this.DataContext = m_currentDownloadList.Items;
            this.CheckBox_AutoUpdate.DataContext = autoUpdateInfo;
            this.m_sTitle = this.Title;
            // Maps the UI culture's LCID to an internal language code and back to a culture name.
            // If the round trip yields another name, that culture drives the resource lookups;
            // this keeps the texts in a language the language tables support. CallHelp repeats the
            // same mapping for help pages.
            string sLCIDQuadato = Quadato.Installer.Configurations.LanguageTables.sQuadatoLanguage(m_cultureInfo.LCID.ToString());
            string sCILCIDPortal = Quadato.Installer.Configurations.LanguageTables.sLanguageName(sLCIDQuadato, true);
            if (sCILCIDPortal != m_cultureInfo.Name)
            {
                m_cultureInfo = new System.Globalization.CultureInfo(sCILCIDPortal);
            }
            // The value is compared in lower case and "win32" is normalized to "Win32". Any other
            // value also gives "Win32", because the dictionary holds at least the target key
            // inside this branch, so its count is above zero. Without the argument the field stays
            // empty.
            if (m_commandlineArgs.ContainsKey("target"))
            {
                switch (m_commandlineArgs["target"].ToLower())
                {
                    case "x64":
                        m_sTargetSystem = "x64";
                        break;
                    case "x86":
                        m_sTargetSystem = "x86";
                        break;
                    case "win32":
                        m_sTargetSystem = "Win32";
                        break;
                    default:
                        if (m_commandlineArgs.Count > 0)
                        {
                            m_sTargetSystem = "Win32";
                        }
                        else
                        {
                            m_sTargetSystem = String.Empty;
                        }
                        break;
                }
            }

            // Create the CommandBinding and attach it to the Window 
            CommandBinding cb = new CommandBinding(AppCommands.Exit, ExecuteExit); 
            // Each routed AppCommands command is bound to its handler on the window, so menu
            // items, buttons and key gestures that raise these commands land here.
            this.CommandBindings.Add(cb); 

            cb = new CommandBinding(AppCommands.Help, ExecuteHelp); 
            this.CommandBindings.Add(cb); 
 
            cb = new CommandBinding(AppCommands.SelectDownloadFolder, ExecuteSelectDownloadFolder); 
            this.CommandBindings.Add(cb); 
 
            cb = new CommandBinding(AppCommands.SelectInstallFolder, ExecuteSelectInstallFolder); 
            this.CommandBindings.Add(cb);

            cb = new CommandBinding(AppCommands.Start, ExecuteStart);
            this.CommandBindings.Add(cb);

            cb = new CommandBinding(AppCommands.UpdateComponents, ExecuteUpdateComponents);
            this.CommandBindings.Add(cb);
            
            // Applied last, because it clears and replaces the window's merged resource
            // dictionaries.
            SetGuiTheme();
        }
        #endregion
        #region Properties
        public Dictionary<string,string> CommandLineArgs
        {
            get 
            {
                return m_commandlineArgs; 
            }
            set 
            { 
                m_commandlineArgs = value; 
            }
        }
        /// <summary>
        /// Rebuilds the arguments in the " /key:value" form, in the dictionary's enumeration order.
        /// For example {target:x64, action:install} gives " /target:x64 /action:install", and an
        /// empty dictionary gives an empty string.
        /// </summary>
        public string CommandLineArgs_ToString()
        {
            string sResult = string.Empty;
            foreach(KeyValuePair<string,string> kvpArg in m_commandlineArgs)
            { 
                sResult += string.Format(" /{0}:{1}", kvpArg.Key, kvpArg.Value);
            }
            return sResult;
        }

        public Logging Protocol
        {
            get
            {
                return m_lLog;
            }
        }
        #endregion
       
        #region event handler
        #region OnInfoButtonClick
        public void OnInfoButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Button infoButton = sender as Button;
            DownloadItem di = infoButton.DataContext as DownloadItem;
            Version v = new Version(di.Version);
            string sHelpInfoTarget = m_quadatoDownloadList.GetHelpInfoTarget(v.ToString() + "-" + di.Name);
            if (sHelpInfoTarget.Length > 0)
            {
                if (sHelpInfoTarget.StartsWith("http"))
                {
                    CallHelp(sHelpInfoTarget);
                }
                else
                {
                    CallHelp("https://help.example/{0}/Infoportal/Infoportal.htm" + sHelpInfoTarget, "http://buildservice.example/help/{0}/Infoportal/Infoportal.htm" + sHelpInfoTarget);
                }
            }
            e.Handled = true;
        }
        #endregion

        #region OnLoaded
        /// <summary>
        /// Runs once the window is shown. The order matters: settings first, then logging, mode,
        /// server query and proxy, and only then DoInitializeComponents, which needs all of them in
        /// place.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            #region LoadSettings
            s_DownloadFolder		            = Properties.Settings.Default.DownloadFolder;
            DownloadFolderTextBox.Text          = s_DownloadFolder;
            s_InstallFolder                     = Properties.Settings.Default.InstallFolder;
            InstallFolderTextBox.Text           = s_InstallFolder;
            CheckBox_AutoUpdate.IsChecked       = Properties.Settings.Default.CheckForUpdateAtStartup;
            autoUpdateInfo.IsAutoUpdateEnabled  = Properties.Settings.Default.CheckForUpdateAtStartup;
            #endregion LoadSettings

            #region LogInit
            // An empty saved folder falls back to DownloadHelper.GetDownloadFolder(). The text box
            // only shows the folder when it exists; otherwise it keeps the saved text.
            if (this.s_DownloadFolder == "")
            {
                this.s_DownloadFolder = DownloadHelper.GetDownloadFolder();
            }
            if (Directory.Exists(s_DownloadFolder))
            {
                DownloadFolderTextBox.Text = s_DownloadFolder;
            }

            m_lLog.WriteLogging("[++++++++++]", Logging.MessageType.Message, Logging.MessageLevel.Standard);
            m_lLog.WriteLogging("Session started at " + DateTime.Now.ToString(), Logging.MessageType.Message, Logging.MessageLevel.Standard);
            m_lLog.WriteLogging(String.Format("LoggingLevel: {0}", m_lLog.DebugLevel), Logging.MessageType.Message, Logging.MessageLevel.Standard);
            m_lLog.WriteLogging("Command line arguments...", Logging.MessageType.Message, Logging.MessageLevel.Standard);
            foreach (KeyValuePair<string, string> kvpArg in m_commandlineArgs)
            {
                // The proxy password is written to the log as "***"; every other argument is
                // logged as given.
                string sLogValue = kvpArg.Key.Equals("proxypassword", StringComparison.OrdinalIgnoreCase) ? "***" : kvpArg.Value;
                m_lLog.WriteLogging(string.Format("/{0}:{1}", kvpArg.Key, sLogValue), Logging.MessageType.Message, Logging.MessageLevel.Standard);
            }
            m_lLog.WriteOSInformation();
            #endregion LogInit

            #region SetMode
            // A version argument without an action adds an empty action. The switch below then
            // takes its default branch, so a version alone starts in download-and-install mode.
            if( !m_commandlineArgs.ContainsKey("action") && m_commandlineArgs.ContainsKey("version") )
            {
                m_commandlineArgs.Add("action", String.Empty);
            }

            // "download" and "install" honour "dir" only when that directory exists; otherwise the
            // saved folder stays. Any other action value, the empty one included, picks
            // download-and-install.
            if (m_commandlineArgs.ContainsKey("action"))
            {
                switch (m_commandlineArgs["action"].ToLower())
                {
                    case "download":
                        if (m_commandlineArgs.ContainsKey("dir") && Directory.Exists(m_commandlineArgs["dir"]))
                        {
                            s_DownloadFolder = m_commandlineArgs["dir"];
                            DownloadFolderTextBox.Text = s_DownloadFolder;
                        }
                        SetDownload();
                        break;
                    case "install":
                        if (m_commandlineArgs.ContainsKey("dir") && Directory.Exists(m_commandlineArgs["dir"]))
                        {
                            s_InstallFolder = m_commandlineArgs["dir"];
                            InstallFolderTextBox.Text = s_InstallFolder;
                        }
                        SetInstall();
                        break;
                    default:
                        SetDownloadAndInstall();
                        break;
                }
            }
            else
            {
                // With no action argument, the saved flags decide. NoDownloadFolder wins over
                // UseLocalDownloadFolder, and neither flag means download-and-install.
                if (Properties.Settings.Default.NoDownloadFolder)
                {
                    SetInstall();
                }
                else if (Properties.Settings.Default.UseLocalDownloadFolder)
                {
                    SetDownload();
                }
                else
                {
                    SetDownloadAndInstall();
                }
            }
            #endregion SetMode

            #region ConfigureDownloadManager
            // ServerParameters is a composite format string. The "params" argument replaces the
            // saved one, but that local value is only used when "id" is also given.
            string s_QueryParameters = Properties.Settings.Default.ServerParameters;

            if (m_commandlineArgs.ContainsKey("params"))
            {
                s_QueryParameters = m_commandlineArgs["params"];
            }

            if (m_commandlineArgs.ContainsKey("id"))
            {
                try
                {
                    // The id fills {0}, and the literal "{0}" to "{8}" passed for the next indexes
                    // shift the remaining placeholders down by one for a later pass. For example
                    // "q?id={0}&v={1}&x={2}" with id 42 becomes "q?id=42&v={0}&x={1}". A
                    // FormatException, such as one from an index above 10, is logged and the
                    // previous value stays.
                    m_quadatoDownloadList.ServerParameters = String.Format(
                        s_QueryParameters,
                                            m_commandlineArgs["id"],
                                            "{0}",
                                            "{1}",
                                            "{2}",
                                            "{3}",
                                            "{4}",
                                            "{5}",
                                            "{6}",
                                            "{7}",
                                            "{8}" );
                }
                catch (Exception ex)
                {
                    m_lLog.WriteLogging(ex.ToString(), Logging.MessageType.Error, Logging.MessageLevel.Advanced);
                }
            }

            if (m_commandlineArgs.ContainsKey("version"))
            {
                // Starts from the list's current ServerParameters, so the version fills whatever
                // placeholder is now {0}: after the id pass that is the former {1}. "{0}" to "{7}"
                // shift the rest down again; indexes above 8 throw and are logged.
                s_QueryParameters = m_quadatoDownloadList.ServerParameters;
                try
                {
                    m_quadatoDownloadList.ServerParameters = String.Format(
                        s_QueryParameters,
                                            m_commandlineArgs["version"],
                                            "{0}",
                                            "{1}",
                                            "{2}",
                                            "{3}",
                                            "{4}",
                                            "{5}",
                                            "{6}",
                                            "{7}"
                        );
                }
                catch (Exception ex)
                {
                    m_lLog.WriteLogging(ex.ToString(), Logging.MessageType.Error, Logging.MessageLevel.Advanced);
                }
            }

            // An explicit product argument sets the filter. Without one, the filter is set only
            // when the parent process has a particular name, and then to that same name.
            if (m_commandlineArgs.ContainsKey("product"))
            {
                m_quadatoDownloadList.ProductFilter = m_commandlineArgs["product"];
            }
            else
            {
                ProcessEx thePProcess = new ProcessEx();
                if ( thePProcess.Parent != null && thePProcess.Parent.ProcessName.Equals("quadato", StringComparison.InvariantCultureIgnoreCase ))
                {
                    m_quadatoDownloadList.ProductFilter = "quadato";
                }
            }
            #endregion ConfigureDownloadManager

            #region ProxySettings
            bool bOverwriteProxyToDirect = false;
            // && binds tighter than ||, so the flag is false only when a product is named without
            // usesystemproxy. Without a product, or with product and usesystemproxy, it is true
            // and is passed to SetProxyForApplication.
            if( m_commandlineArgs.ContainsKey("product") && m_commandlineArgs.ContainsKey("usesystemproxy") || ! m_commandlineArgs.ContainsKey("product"))
            {
                bOverwriteProxyToDirect = true;
            }
            try
            {
                string sProxyHost   = m_commandlineArgs.ContainsKey("proxyhost") ? m_commandlineArgs["proxyhost"]:"";
                int tempProxyPort   = -1;
                string sProxyPort   = "";
                string sProxyUser   = m_commandlineArgs.ContainsKey("proxyuser") ? m_commandlineArgs["proxyuser"]:"";
                string sProxyPass   = m_commandlineArgs.ContainsKey("proxypassword") ? m_commandlineArgs["proxypassword"]:"";
                string sProxyDomain = m_commandlineArgs.ContainsKey("proxydomain") ? m_commandlineArgs["proxydomain"]:"";

                try
                {
                    // A missing proxyport key throws KeyNotFoundException and a non-numeric value
                    // throws FormatException. Either way the port becomes -1 and the error is
                    // logged, which also happens on every start that has no proxy arguments.
                    tempProxyPort = int.Parse(m_commandlineArgs["proxyport"]);
                }
                catch (Exception ex)
                {
                    tempProxyPort = -1;
                    m_lLog.WriteLogging(ex.ToString(), Logging.MessageType.Error, Logging.MessageLevel.Advanced);
                }

                m_ProxySettings.SetProxyForApplication(sProxyHost
                                                      ,tempProxyPort
                                                      ,sProxyUser
                                                      ,sProxyPass
                                                      ,sProxyDomain 
                                                      ,bOverwriteProxyToDirect);
            }
            catch(Exception ex)
            {
                m_lLog.WriteLogging(ex.ToString(), Logging.MessageType.Error, Logging.MessageLevel.Advanced);
                // A failure in the proxy setup is logged and shown in a message box, but loading
                // goes on and the component list is still initialized.
                System.Windows.MessageBox.Show(ex.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            #endregion ProxySettings


            // Starts the INITIALIZE run on the worker; the lists fill in on the background thread.
            DoInitializeComponents();
            this.Activate();
        }
        #endregion OnLoaded
        #region OnClicked
        /// <summary>
        /// Each mode handler disables the controls, switches the mode (clearing the list if the
        /// mode changed) and then rebuilds the list through ExecuteUpdateComponents. The event args
        /// are null when the handler is called from code, such as the folder text boxes or the
        /// folder dialogs, which is why e is tested before it is used.
        /// </summary>
        private void OnClickDownloadLocal(object sender, RoutedEventArgs e)
        {
            DisableControls();
            SetDownload();
            ExecuteUpdateComponents(sender,null);
            if (e != null) e.Handled = true;
        }

        private void OnClickDownloadAndInstall(object sender, RoutedEventArgs e)
        {
            DisableControls();
            SetDownloadAndInstall();
            ExecuteUpdateComponents(sender,null);
            if (e != null) e.Handled = true;
        }

        private void OnClickNoDownload(object sender, RoutedEventArgs e)
        {
            DisableControls();
            SetInstall();
            ExecuteUpdateComponents(sender,null);
            if (e != null) e.Handled = true;
        }
        private void OnClickRemovePatch(object sender, RoutedEventArgs e)
        {
            DisableControls();
            SetRemovePatch();
            ExecuteUpdateComponents(sender, null);
            if (e != null) e.Handled = true;
        }
        #endregion OnClick
        #region worker
        /// <summary>
        /// Builds the current list from the source lists once they are ready;
        /// ExecuteUpdateComponents calls it with true when the server list is already filled. The
        /// status text is written through the dispatcher, so it can be set from another thread. On
        /// failure only the not-reachable text is shown, and the controls and list stay as they
        /// are.
        /// </summary>
        private void OnItemsInitialized(bool Succeeded)
        {
            if (!Succeeded)
            {
                NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_ERROR_NotReachable",m_cultureInfo);
                });
                return;

            }

            // DOWNLOAD mode filters by the installed product information rather than by the
            // version filter built for the mode.
            StringCollection VersionFilterToUse = m_VersionFilter;
            if (m_diaCurrentAction == DownloadItemActions.DOWNLOAD)
            {
                VersionFilterToUse = Products.GetInstalledInfos();
            }

            // Remove-patch mode copies from the patch list and keeps m_sTargetSystem. The other
            // modes first fold the version argument into the filter through SetCommandlineFilter.
            if (m_diaCurrentAction == DownloadItemActions.REMOVE_PATCH)
            {
                m_currentDownloadList.Items.Clear();
                m_removepatchDownloadList.CopyTo(m_currentDownloadList, VersionFilterToUse, m_sTargetSystem);
            }
            else if (m_diaCurrentAction == DownloadItemActions.INSTALL)
            {
                // In install mode nothing is copied here; a fresh INITIALIZE is started instead,
                // which reads the install folder again.
                SetCommandlineFilter();
                DoInitializeComponents();
                m_sTargetSystem = string.Empty;
            }
            else
            {
                SetCommandlineFilter();
                // An empty server list starts a new INITIALIZE rather than showing nothing. A
                // filled one is copied with the filter and the command-line target.
                if (m_quadatoDownloadList.Items.Count > 0)
                {

                    m_currentDownloadList.Items.Clear();
                    m_quadatoDownloadList.CopyTo(m_currentDownloadList, VersionFilterToUse, m_sTargetSystem);
                }
                else
                {
                    DoInitializeComponents();
                }
                // The target from the command line applies to this first copy only; later copies
                // get an empty target.
                m_sTargetSystem = string.Empty;
            }
            // Every item in the server list starts out unselected once a copy is done, so earlier
            // checks do not carry into the next mode.
            foreach (DownloadItem di in m_quadatoDownloadList.Items)
            {
                di.IsSelected = false;
            }
            m_lLog.WriteLogging(String.Format("Items online: {0}", m_quadatoDownloadList.Items.Count), Logging.MessageType.Message, Logging.MessageLevel.Standard);
            m_lLog.WriteLogging(String.Format("Items listed: {0}", m_currentDownloadList.Items.Count), Logging.MessageType.Message, Logging.MessageLevel.Standard);

            NoDownloadRadioButton.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                NoDownloadRadioButton.IsEnabled = true;
            });
            DirectDownloadAndInstallRadioButton.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                DirectDownloadAndInstallRadioButton.IsEnabled = true;
            });
            DownloadLocalRadioButton.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                DownloadLocalRadioButton.IsEnabled = true;
            });
            // Re-assigns the binding to the same Items collection, and the refresh below makes the
            // view show the refilled list.
            this.DataContext = m_currentDownloadList.Items;
            ComponentListView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                ComponentListView.Items.Refresh();
            });
            SetStatusText();
            // Clearing the arguments makes "version", "action" and "target" affect only the first
            // load; later mode switches no longer see them.
            m_commandlineArgs.Clear();
        }

        /// <summary>
        /// Runs on the thread that started the worker once DoWork returns, whether or not it threw.
        /// The error flag must be computed before SetStatusText, which picks its text from it. The
        /// wait cursor set by ExecuteUpdateComponents is reset here.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_bErrorsOccured = m_currentDownloadList.Errors || m_quadatoDownloadList.Errors;
            m_lLog.WriteLogging(String.Format("Items online: {0}", m_quadatoDownloadList.Items.Count), Logging.MessageType.Message, Logging.MessageLevel.Standard);
            m_lLog.WriteLogging(String.Format("Items listed: {0}", m_currentDownloadList.Items.Count), Logging.MessageType.Message, Logging.MessageLevel.Standard);
            m_lLog.WriteLogging(String.Format("Errors occured: {0}", m_bErrorsOccured), Logging.MessageType.Message, Logging.MessageLevel.Standard);
            DoneActionProgress();
            SetStatusText();
            EnableControls();
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Runs on the worker thread, so every control read or write goes through its Dispatcher.
        /// Any exception, a null argument included, is caught and logged; the completion handler
        /// then runs as if the work had succeeded.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            
            try
            {
                // A non-enum argument is taken to be a DownloadHelper, whose items are copied into
                // the current list with the same filter rules as OnItemsInitialized.
                if (!e.Argument.GetType().Equals(typeof(DownloadItemActions)))
                {
                    NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                    {
                        this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_COMPONENT_INITIALIZING",m_cultureInfo);
                    });
                    StringCollection VersionFilterToUse = m_VersionFilter;
                    if (m_diaCurrentAction == DownloadItemActions.DOWNLOAD)
                    {
                        VersionFilterToUse = Products.GetInstalledInfos();
                    }

                    ((DownloadHelper)e.Argument).CopyTo(m_currentDownloadList, VersionFilterToUse, m_sTargetSystem);
                }
                else
                {
                    // Logs the action name, for example "DOWNLOAD ...", before the switch below
                    // picks the work to do.
                    m_lLog.WriteLogging(String.Format("{0} ...", ((DownloadItemActions)e.Argument).ToString()), Logging.MessageType.Message, Logging.MessageLevel.Advanced);

                    switch ((DownloadItemActions)e.Argument)
                    {
                        case DownloadItemActions.INITIALIZE:
                            {
                                // The install folder is only read from the text box when no folder
                                // was accepted yet; Invoke blocks until the UI thread has done the
                                // read.
                                if (s_InstallFolder.Equals(String.Empty))
                                {
                                    InstallFolderTextBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                                    {
                                        s_InstallFolder = InstallFolderTextBox.Text;
                                    });
                                }
                                NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                                {
                                    NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_COMPONENT_INITIALIZING",m_cultureInfo);
                                });

                                DownloadItemActions DiaInitializeMode = DownloadItemActions.DOWNLOAD_INSTALL;
                                bool bInitLocal = false;
                                bool bInitDownload = false;
                                bool bInitBoth = false;
                                bool bInitRemovePatch = false;

                                // The radio states are read through synchronous Invoke calls into
                                // locals, so the decisions below rest on one snapshot of the UI.
                                NoDownloadRadioButton.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                                {
                                    bInitLocal = this.NoDownloadRadioButton.IsChecked.Value;
                                });
                                DownloadLocalRadioButton.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                                {
                                    bInitDownload = this.DownloadLocalRadioButton.IsChecked.Value;
                                });
                                DownloadLocalRadioButton.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                                {
                                    bInitRemovePatch = this.RemovePatchRadioButton.IsChecked.Value;
                                });
                                DirectDownloadAndInstallRadioButton.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                                {
                                    bInitBoth = this.DirectDownloadAndInstallRadioButton.IsChecked.Value;
                                });

                                // The list stays disabled until EnableControls runs in the
                                // completion handler.
                                ComponentListView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                                {
                                    ComponentListView.IsEnabled = false;
                                });
                                // Unless install-from-folder is checked, the server list is
                                // rebuilt from the configured source into the default download
                                // folder, in DOWNLOAD or DOWNLOAD_INSTALL mode. Remove-patch mode
                                // therefore also reloads the server list in DOWNLOAD_INSTALL mode.
                                // In install mode the local list reads the install folder as both
                                // source and target.
                                if (!bInitLocal)
                                {
                                    if (bInitDownload)
                                    {
                                        DiaInitializeMode = DownloadItemActions.DOWNLOAD;
                                    }
                                    else
                                    {
                                        DiaInitializeMode = DownloadItemActions.DOWNLOAD_INSTALL;
                                    }

                                    m_quadatoDownloadList = null;
                                    m_quadatoDownloadList = new DownloadHelper(this);
                                    m_quadatoDownloadList.init(Properties.Settings.Default.QuadatoDownloadSource,
                                                             DownloadHelper.GetDownloadFolder(),
                                                             Properties.Settings.Default.VersionFilter,
                                                             DiaInitializeMode,
                                                             m_cultureInfo);
                                }
                                else
                                {
                                    m_localDownloadList = null;
                                    m_localDownloadList = new DownloadHelper(this);
                                    m_localDownloadList.init(s_InstallFolder,
                                                            s_InstallFolder,
                                                            Properties.Settings.Default.VersionFilter,
                                                            DownloadItemActions.INSTALL, 
                                                            m_cultureInfo);
                                }
                                // The patch list is rebuilt on every INITIALIZE, whatever mode is
                                // selected.
                                m_removepatchDownloadList = null;
                                m_removepatchDownloadList = new DownloadHelper(this);
                                m_removepatchDownloadList.initRemovePatchList();
                            }
                            break;
                        case DownloadItemActions.DOWNLOAD:
                            {
                                // m_Done brackets the work. If CopyItems throws, it stays false
                                // and the outer catch logs the exception, so SetStatusText does
                                // not report the action as done.
                                m_Done = false;
                                m_currentDownloadList.CopyItems((DownloadItemActions)e.Argument);
                                m_Done = true;
                            }
                            break;
                        case DownloadItemActions.DOWNLOAD_INSTALL:
                            {
                                m_Done = false;
                                m_currentDownloadList.CopyItems((DownloadItemActions)e.Argument);
                                m_Done = true;
                            }
                            break;
                        case DownloadItemActions.INSTALL:
                            {
                                m_Done = false;
                                m_currentDownloadList.InstallItems();
                                m_Done = true;
                            }
                            break;
                        case DownloadItemActions.REMOVE_PATCH:
                            {
                                m_Done = false;
                                m_currentDownloadList.RemovePatch();
                                m_Done = true;
                            }
                            break;
                        // NONE and any unknown value do nothing; the completion handler still runs
                        // and enables the controls again.
                        case DownloadItemActions.NONE:
                            break;
                        default:
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the message and stack trace are logged. The exception is not rethrown, so
                // RunWorkerCompletedEventArgs.Error stays null.
                m_lLog.WriteLogging("Worker Thread exception" + ex.Message + " " + ex.StackTrace, eDownloadManager.Logging.MessageType.Error, eDownloadManager.Logging.MessageLevel.Advanced);
            }
        }
        #endregion worker

        #region OnClosed
        private void OnClosed(object sender, EventArgs e)
        {
            // Member hat sich durch Eingabe geändert
            if (!this.s_DownloadFolder.Equals(this.DownloadFolderTextBox.Text) && Directory.Exists(DownloadFolderTextBox.Text))
            {
                // A folder typed but never accepted is saved only if it exists; otherwise the last
                // accepted folder is saved.
                Properties.Settings.Default.DownloadFolder = DownloadFolderTextBox.Text;
            }
            else
            {
                Properties.Settings.Default.DownloadFolder = s_DownloadFolder;
            }
            if( !this.s_InstallFolder.Equals(this.InstallFolderTextBox.Text) && Directory.Exists(InstallFolderTextBox.Text))
            {
                Properties.Settings.Default.InstallFolder = InstallFolderTextBox.Text;
            }
            else
            {
                Properties.Settings.Default.InstallFolder = s_InstallFolder;
            }
            // The mode is saved as two flags that OnLoaded reads back. Download-and-install and
            // remove patch both save as false/false, which reloads as download-and-install.
            Properties.Settings.Default.UseLocalDownloadFolder = this.DownloadLocalRadioButton.IsChecked.GetValueOrDefault() == true;
            Properties.Settings.Default.NoDownloadFolder = this.NoDownloadRadioButton.IsChecked.GetValueOrDefault() == true;
            Properties.Settings.Default.CheckForUpdateAtStartup = autoUpdateInfo.IsAutoUpdateEnabled;
            // Writes the user settings to disk before the session end is logged.
            Properties.Settings.Default.Save();
            m_lLog.WriteLogging("Session ended at " + System.DateTime.Now.ToString(), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Standard);
            m_lLog.WriteLogging("[----------]", eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Standard);
        }
        #endregion OnClosed

        #region OnTextBox_PreviewLostFocus
        /// <summary>
        /// Accepts a typed folder only when focus leaves the text box by the Tab key, judged by Tab
        /// being down or toggled. An existing folder is stored and the matching mode is selected,
        /// which reloads the list; a folder that does not exist is ignored.
        /// </summary>
        private void OnTextBox_PreviewLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.OldFocus == null) return;
            // The key state is read from the keyboard device at the moment focus changes, not from
            // a key event.
            KeyStates keyState  = e.KeyboardDevice.GetKeyStates(Key.Tab);
            TextBox txtBFolder  = (TextBox)sender;
            if (     keyState == KeyStates.Down 
                || keyState == KeyStates.Toggled 
                || keyState == (KeyStates.Toggled | KeyStates.Down))
            {
                string sTargetTextBox = txtBFolder.Name;
                switch( sTargetTextBox ) 
                {
                    case "DownloadFolderTextBox":
                        if(Directory.Exists(txtBFolder.Text))
                        {
                            s_DownloadFolder = txtBFolder.Text;
                            OnClickDownloadLocal(sender, null);
                        }
                        break;
                    case "InstallFolderTextBox":
                        if (Directory.Exists(txtBFolder.Text))
                        {
                            s_InstallFolder = txtBFolder.Text;
                            OnClickNoDownload(sender, null);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion OnTextBox_PreviewLostFocus
        #region OnListView_PreviewGotFocus
        /// <summary>
        /// Handles focus arriving in the list from one of the folder text boxes, so clicking into
        /// the list accepts a typed folder just as Tab or Enter do. The text boxes are recognized
        /// by their control names.
        /// </summary>
        private void OnListView_PreviewGotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            string sTargetTextBox = String.Empty;
            if( e.OldFocus == null ) return;
                if (e.OldFocus is Control)
                {
                    sTargetTextBox = ((Control)e.OldFocus).Name;
                }

                // Only the two folder text boxes match; focus coming from any other control leaves
                // the folders as they are.
                switch( sTargetTextBox ) 
                {
                    case "DownloadFolderTextBox":
                        if(Directory.Exists(((TextBox)e.OldFocus).Text))
                        {
                            s_DownloadFolder = ((TextBox)e.OldFocus).Text;
                            OnClickDownloadLocal(sender, null);
                        }
                        break;
                    case "InstallFolderTextBox":
                        if (Directory.Exists(((TextBox)e.OldFocus).Text))
                        {
                            s_InstallFolder = ((TextBox)e.OldFocus).Text;
                            OnClickNoDownload(sender, null);
                        }
                        break;
                    default:
                        break;
                }
        }
        #endregion OnListView_PreviewGotFocus
        #region OnTextBox_KeyUp
        /// <summary>
        /// Enter accepts the typed folder in the same way, if it exists.
        /// </summary>
        private void OnTextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox txtBFolder = (TextBox)sender;
                string sTargetTextBox = txtBFolder.Name;
                switch( sTargetTextBox ) 
                {
                    case "DownloadFolderTextBox":
                        if (Directory.Exists(txtBFolder.Text))
                        {
                            s_DownloadFolder = txtBFolder.Text;
                            OnClickDownloadLocal(sender, null);
                        }
                        break;
                    case "InstallFolderTextBox":
                        if (Directory.Exists(txtBFolder.Text))
                        {
                            s_InstallFolder = txtBFolder.Text;
                            OnClickNoDownload(sender, null);
                        }
                        break;
                    default:
                        break;
                }
            }
        } 
        #endregion

        #region OnListViewHeaderClick

        private void OnListViewHeaderClick(object sender, RoutedEventArgs e)
        {
            // This is the click handler for the Click event on the GridViewColumnHeader.
            // Start by casting the original source of the click to a GridViewColumnHeader
            GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
            // The header's Tag holds the name of the property to sort by and goes into the
            // SortDescription as it is.
            string propertyBinding = headerClicked.Tag as string;
            
            // Clear current sort adorner, if it exists
            if (_CurSortCol != null)
            {
                // The old arrow and sort are always removed first, so at most one column is sorted
                // at a time.
                AdornerLayer.GetAdornerLayer(_CurSortCol).Remove(_CurAdorner);
                ComponentListView.Items.SortDescriptions.Clear();
            }

            // Determine which direction to sort by
            ListSortDirection direction = ListSortDirection.Ascending;
            // Repeated clicks on one header cycle ascending, descending, off; a click on another
            // header always starts ascending. After "off" both fields are null, so the next click
            // on that header starts ascending again.
            if (_CurSortCol == headerClicked)
            {
                if (_CurAdorner.Direction == ListSortDirection.Descending)
                {
                    // sorting disabled
                    _CurSortCol = null ;
                    _CurAdorner = null ;
                    return;
                }
                else
                {
                    direction = ListSortDirection.Descending;
                }
            }

            // Now sort on that column
            _CurSortCol = headerClicked;
            // The adorner draws the direction arrow on the header; its Direction is what the next
            // click reads to decide the next step.
            _CurAdorner = new SortAdorner(_CurSortCol, direction);
            AdornerLayer.GetAdornerLayer(_CurSortCol).Add(_CurAdorner);
            ComponentListView.Items.SortDescriptions.Add(new SortDescription(propertyBinding, direction));
        }
        #endregion OnListViewHeaderClick


        #region OnListView_KeyUp
        /// <summary>
        /// Keyboard shortcuts on the list, working on the selected item. F12 shows its paths,
        /// Ctrl+A and Ctrl+T select all or invert the selection, and F5 starts a reload. Ctrl must
        /// be the only modifier held, so Ctrl+Shift+A does nothing.
        /// </summary>
        private void OnListView_KeyUp(object sender, KeyEventArgs e)
        {
            DownloadItem di = (DownloadItem)ComponentListView.SelectedItem;
            switch (e.Key)
            {
                case Key.F12: // Show Attributes of selected entry
                    if (di != null) MessageBox.Show(String.Format("FullPath: {0}\nTarget: {1}\n{2}", di.FullPath, di.TargetFile, di.DescriptionFile), Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    break;
                case Key.Oem5:
                    KeyStates keyState = e.KeyStates;
                    // Equals(KeyStates.Toggled) needs the key's toggle state on and the key not
                    // down, which is so on every other press of the key.
                    if (keyState.Equals(KeyStates.Toggled) && di != null)
                    {
                        // The description is written as UTF-8 to a file next to the target file,
                        // with its extension changed to .xml, for example "C:\dl\a.msi" gives
                        // "C:\dl\a.xml". The folder is created if needed.
                        string sFileName = System.IO.Path.ChangeExtension(di.TargetFile, ".xml");
                        try
                        {
                            if (!Directory.Exists(System.IO.Path.GetDirectoryName(sFileName)))
                            {
                                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(sFileName));
                            }
                            System.IO.StreamWriter sw = new System.IO.StreamWriter(sFileName, false, Encoding.UTF8);
                            sw.Write(di.DescriptionFile);
                            sw.Close();

                            // The path is quoted because notepad.exe receives it as its command
                            // line, where spaces would split it.
                            if (sFileName.IndexOf(" ") > -1)
                            {
                                sFileName = String.Format("\"{0}\"", sFileName);
                            }
                        }
                        catch{}

                        // Runs even when writing failed, since errors are swallowed above; Notepad
                        // then opens whatever is at that path.
                        Process.Start("notepad.exe", sFileName);
                    }
                    break;
                case Key.A: // Select all entries
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        foreach (DownloadItem diTemp in ComponentListView.Items)
                        {
                            diTemp.IsSelected = true;
                        }
                        ComponentListView.Items.Refresh();
                    }
                    break;
                case Key.T: // Invert selection of all entries
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        foreach (DownloadItem diTemp in ComponentListView.Items)
                        {
                            diTemp.IsSelected = ! diTemp.IsSelected;
                        }
                        ComponentListView.Items.Refresh();
                    }
                    break;
                // Reloads the lists in the current mode; see DoInitializeComponents for the wait
                // when the worker is busy.
                case Key.F5:
                    DoInitializeComponents();
                    break;
                default:
                    break;
            }
        }
        #endregion OnListView_KeyUp

        #region OnListViewItem_CheckedChanged
        /// <summary>
        /// The checkbox Tag is both the key used to find the item in the current list and a list of
        /// codes split on commas and semicolons. Tags not found in the list are ignored. After any
        /// change the checked item becomes the selected row if none is selected, and the view is
        /// refreshed.
        /// </summary>
        private void OnListViewItem_CheckedChanged(object sender, RoutedEventArgs e)
        {
            CheckBox cbOnCheckbox = (CheckBox)sender;
            if (cbOnCheckbox != null)
            {
                DownloadItem diByCheckBox = m_currentDownloadList.Item((String)cbOnCheckbox.Tag);

                if (diByCheckBox == null) return;

                bool bIsChecked = cbOnCheckbox.IsChecked.Value;

                if ( m_diaCurrentAction == DownloadItemActions.REMOVE_PATCH)
                {
                    ListViewItem_CheckedChanged_FoundPatches(diByCheckBox, bIsChecked);
                }
                else
                {
                    // Each piece in braces that differs from the item's own ProductCode triggers
                    // the dependant handling once. "{A},{B}" on an item whose code is "{A}" gives
                    // one call, for "{B}"; the same handler runs again for each further such
                    // piece.
                    foreach (string sConData in ((string)cbOnCheckbox.Tag).Split(",;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (sConData.StartsWith("{") && sConData.EndsWith("}") && !sConData.Equals(diByCheckBox.ProductCode))
                        {
                            if (diByCheckBox.IsLicense)
                            {
                                ListViewItem_CheckedChanged_LicenseClients(diByCheckBox, bIsChecked);
                            }
                            else
                            {
                                ListViewItem_CheckedChanged_DependantVariants(diByCheckBox, bIsChecked);
                            }
                        }
                    }

                    // A platform hotfix also drags its matching language packs along, even when
                    // the Tag holds no dependant codes.
                    if (diByCheckBox.IsPlatformHotfix())
                    {
                        ListViewItem_CheckedChanged_PlatformHotfix(diByCheckBox);
                    }
                }
                if (ComponentListView.SelectedItem == null)
                {
                    ComponentListView.SelectedItem = diByCheckBox;
                }
                ComponentListView.Items.Refresh();
            }
        }
        /// <summary>
        /// In remove-patch mode only one patch may be chosen at a time: every other item in the
        /// current list is unchecked and the clicked item keeps whatever state the checkbox gave
        /// it.
        /// </summary>
        private void ListViewItem_CheckedChanged_FoundPatches(DownloadItem di, bool bIsChecked)
        {
            foreach (DownloadItem diTemp in m_currentDownloadList.Items)
            {
                if (diTemp != di)
                {
                    diTemp.IsSelected = false;
                }
            }
        }
        /// <summary>
        /// Dependants are found by the item's Id. Items whose InstalledVersion is exactly " - " are
        /// left alone. The others follow the checked state and are locked while selected, so they
        /// cannot be unchecked on their own; a dependant hotfix passes the state on to its language
        /// packs.
        /// </summary>
        private void ListViewItem_CheckedChanged_DependantVariants(DownloadItem di, bool bIsChecked)
        {
            foreach (DownloadItem diDependant in m_currentDownloadList.GetItems(di.Id))
            {
                if (diDependant.InstalledVersion != " - ")
                {
                    diDependant.IsSelected = bIsChecked;

                    if (diDependant.IsPlatformHotfix())
                    {
                        ListViewItem_CheckedChanged_PlatformHotfix(diDependant);

                    }
                    else if (diDependant.IsSelected == true)
                    {
                        diDependant.IsEnabled = false;
                    }
                    else
                    {
                        diDependant.IsEnabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// x64 clients always follow the license item. Win32 clients follow only when their
        /// InstalledVersion is not " - "; other target systems are not touched.
        /// </summary>
        private void ListViewItem_CheckedChanged_LicenseClients(DownloadItem di, bool bIsChecked)
        {
            foreach (DownloadItem diDependant in m_currentDownloadList.GetItems(di.Id))
            {
                if (diDependant.TargetSystem.Equals("x64"))
                {
                    diDependant.IsSelected = bIsChecked;
                }

                if (diDependant.TargetSystem.Equals("Win32") && !diDependant.InstalledVersion.Equals(" - "))
                {
                    diDependant.IsSelected = bIsChecked;
                }
            }
        }
        /// <summary>
        /// Language packs with exactly the same Version string that IsLanguageToInstall accepts
        /// mirror the hotfix's selection and are locked while it is selected.
        /// </summary>
        private void ListViewItem_CheckedChanged_PlatformHotfix(DownloadItem di)
        {
            foreach (DownloadItem diTemp in m_currentDownloadList.Items)
            {
                if (diTemp.IsLanguagePackage && diTemp.Version == di.Version && IsLanguageToInstall(diTemp) == true)
                {
                    diTemp.IsSelected = di.IsSelected;
                    if (diTemp.IsSelected == true)
                    {
                        diTemp.IsEnabled = false;
                    }
                    else
                    {
                        diTemp.IsEnabled = true;
                    }
                }
            }
        }
        public bool IsLanguageToInstall(DownloadItem diLang)
        {
            bool bResult = false;
            if (m_installedLangueges == null)
            {
                return bResult;
            }
            string sVersion = null;
            string[] sVersionParts = diLang.Version.Split(new Char[] { '.' });
            if (sVersionParts.Length > 2)
            {
                sVersion = String.Format("{0}.{1}.{2}", sVersionParts[0], sVersionParts[1], sVersionParts[2]);
                foreach (InstalledLanguage ilLanguage in m_installedLangueges)
                {
                    if (sVersion == ilLanguage.m_sVersion && diLang.LanguageID == ilLanguage.m_sLanguageId)
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            return bResult;
        }

        #endregion OnListViewItem_CheckedChanged

        #region Methods for Progress Communication
        #region doInitProgressFromThread
        /// <summary>
        /// May be called from any thread. BeginInvoke returns at once, and at Send priority the
        /// reset runs ahead of other queued UI work. The step count becomes the bar maximum and the
        /// value goes back to 0; the method name argument is not used.
        /// </summary>
        public void doInitProgressFromThread(double dCountOfSteps, string sMethodFrom)
        {
            m_MainWndDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new ProgressValueDelegate(internalInitProgressFromThread), dCountOfSteps, null, null);

        }
        private void internalInitProgressFromThread(double dCountOfSteps, DownloadItem diCurrent, Dictionary<string, object> dictChanges)
        {
            this.progressinfo.ProgressValue    = 0;
            this.progressinfo.ProgressMaximum  = dCountOfSteps;
        }
        #endregion doInitProgressFromThread

        #region doSetCurrentStepFromThread
        public void doSetCurrentStepFromThread(double dValueOfCurrentStep, DownloadItem diCurrent, Dictionary<string, object> dictChanges)
        {
            doSetCurrentStepFromThread(dValueOfCurrentStep,diCurrent,dictChanges,string.Empty);
        }
        /// <summary>
        /// A call from "InstallItems" also switches the status text to the begin-install message
        /// with the count of selected items, before the progress step is posted.
        /// </summary>
        public void doSetCurrentStepFromThread(double dValueOfCurrentStep, DownloadItem diCurrent, Dictionary<string, object> dictChanges, string sMethodFrom)
        {
            if(sMethodFrom.Equals("InstallItems"))
            {
                NumberOfComponentsTextBlock.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    NumberOfComponentsTextBlock.Text = String.Format(rm.GetString("IDS_BEGININSTALL",m_cultureInfo), m_currentDownloadList.SelectedItems.Count.ToString());
                });
            }

            m_MainWndDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new ProgressValueDelegate(internalSetCurrentStepFromThread), dValueOfCurrentStep, diCurrent, dictChanges);

        }
        /// <summary>
        /// Keeps the whole steps already done and replaces the fraction with the new step value,
        /// but only lets the bar move forward. With value 2.7, a step of 0.5 gives 2.5 and is
        /// ignored, while 0.9 gives 2.9. A step of 1 on 2.0 gives 3.0. Item changes are applied
        /// only when the bar moves.
        /// </summary>
        private void internalSetCurrentStepFromThread(double dValueOfCurrentStep, DownloadItem diCurrent, Dictionary<string, object> dictChanges)
        {
            double dLocalProgress = Math.Floor(progressinfo.ProgressValue) + dValueOfCurrentStep;
            if (dLocalProgress > progressinfo.ProgressValue)
            {
                if (ActionProgress.Visibility != Visibility.Visible)
                {
                    ActionProgress.Visibility = Visibility.Visible;
                }
                
                progressinfo.ProgressValue = dLocalProgress;

                // An item not yet in the current list is appended, so items that reach the window
                // only through progress reports still show up.
                if (diCurrent != null)
                {
                    if (!m_currentDownloadList.Items.Contains(diCurrent))
                    {
                        m_currentDownloadList.Items.Add(diCurrent);
                    }

                    // Values must be boxed with the matching type: a string for Status, a bool for
                    // IsSelected and an int for the two percents, or the cast throws. Unknown keys
                    // are logged as errors and skipped.
                    foreach (KeyValuePair<string, object> kvpEntry in dictChanges)
                    {
                        switch (kvpEntry.Key)
                        {
                            case "Status":
                                diCurrent.Status = (string)kvpEntry.Value;
                                break;
                            case "IsSelected":
                                diCurrent.IsSelected = (bool)kvpEntry.Value;
                                if (diCurrent.IsSelected == false)
                                {
                                    diCurrent.IsEnabled = true;
                                }
                                break;
                            case "DownloadPercent":
                                diCurrent.DownloadPercent = (int)kvpEntry.Value;
                                break;
                            case "InstallPercent":
                                diCurrent.InstallPercent = (int)kvpEntry.Value;
                                break;
                            default:
                                m_lLog.WriteLogging(string.Format("{0} is not implemented yet!", kvpEntry.Key), Logging.MessageType.Error, Logging.MessageLevel.Standard);
                                break;
                        }
                    }

                    ComponentListView.Items.Refresh();
                }
            }
        }

        #endregion

        #region doUpdateFromThread
        /// <summary>
        /// Turns a per-item report into an overall percentage and into the item changes to show,
        /// then posts both to the UI thread. iItemNumber and iItemCount describe the position in
        /// the run; dictChanges may be changed here before it is posted.
        /// </summary>
        public void doUpdateFromThread(int iItemNumber, int iItemCount, DownloadItem dCurrentItem, Dictionary<string, object> dictChanges)
        {
            DownloadItem diToUse = null;
            int iRemainItems = iItemCount - iItemNumber;

            int iLocalDownloadProgress = 0;
            int iLocalInstallationProgress = 0;
            int iLocalCurrentProgress = 0;
            string sMessage = string.Empty;

            // The Status text from the caller is the default; the downloaded or installed texts
            // below may replace it.
            if (dictChanges.ContainsKey("Status"))
            {
                sMessage = (string)dictChanges["Status"];
            }
                // A DownloadPercent in the dictionary wins. Otherwise a downloaded item counts as
                // 100, and in DOWNLOAD mode it also gets the downloaded status; any other item
                // uses its own percent.
                if (dictChanges.ContainsKey("DownloadPercent"))
                {
                    iLocalDownloadProgress = (int)dictChanges["DownloadPercent"];
                }
                else if (dCurrentItem != null)
                {
                    if (dCurrentItem.IsDownloaded)
                    {
                        iLocalDownloadProgress = 100;
                        if (dCurrentItem.ParentAction == DownloadItemActions.DOWNLOAD)
                        {
                            sMessage = rm.GetString("IDS_Status_Downloaded",m_cultureInfo);
                        }
                    }
                    else
                    {
                        iLocalDownloadProgress = dCurrentItem.DownloadPercent;
                    }

                    if (dCurrentItem.IsUsable)
                    {
                        diToUse = dCurrentItem;
                    }
                }
                // Same rule for installation: an explicit InstallPercent wins, otherwise an
                // installed item counts as 100 and gets the installed status.
                if (dictChanges.ContainsKey("InstallPercent"))
                {
                    iLocalInstallationProgress = (int)dictChanges["InstallPercent"];
                }
                else if (dCurrentItem != null)
                {
                    if (dCurrentItem.IsInstalled(false))
                    {
                        iLocalInstallationProgress = 100;
                        sMessage = rm.GetString("IDS_Status_Installed",m_cultureInfo);
                    }
                    else
                    {
                        iLocalInstallationProgress = dCurrentItem.InstallPercent;
                    }

                    if (dCurrentItem.IsUsable)
                    {
                        diToUse = dCurrentItem;
                    }

                }
                #region calculate current value for progress
                // try to calculate progress
                if (dCurrentItem != null)
                {

                    // A DOWNLOAD or INSTALL step takes one more item off iRemainItems. NONE
                    // changes nothing. Any other action raises the local item count by one for the
                    // division below.
                    switch (dCurrentItem.Actions)
                    {
                        case DownloadItemActions.DOWNLOAD:                            
                            iRemainItems--;
                            break;
                        case DownloadItemActions.INSTALL:
                            iRemainItems--;
                            break;
                        case DownloadItemActions.NONE:
                            break;
                        default:
                            iItemCount++;
                            break;
                    }
                    // Download-and-install averages the two phases with decimal rounding to even:
                    // 60 and 0 give 30, 55 and 0 give 27.5, which rounds to 28.
                    switch (dCurrentItem.ParentAction)
                    {
                        case DownloadItemActions.DOWNLOAD:
                            iLocalCurrentProgress   = iLocalDownloadProgress;
                            break;
                        case DownloadItemActions.DOWNLOAD_INSTALL:
                            iLocalCurrentProgress   = (int)(Math.Round((decimal)(iLocalDownloadProgress + iLocalInstallationProgress) / 2));
                            break;
                        case DownloadItemActions.INSTALL:
                            iLocalCurrentProgress   = iLocalInstallationProgress;
                            break;
                        default:
                            iLocalCurrentProgress   = iLocalDownloadProgress;
                            break;
                    }

                }
                else
                {
                    iLocalCurrentProgress = iLocalDownloadProgress;
                }

                // calculate progress

                double dProgressPercentage = (iRemainItems * 100) + iLocalCurrentProgress ;

                // With no item, the value is iRemainItems * 100 / iItemCount in integer
                // arithmetic, so 1 of 3 gives 33, not 33.33.
                if ( dCurrentItem == null)
                {
                    dProgressPercentage = (iRemainItems * 100) / iItemCount;
                }
                else
                {
                    // For a selected download-and-install item the run has two halves, so the sum
                    // is divided by twice the count. INSTALL adds a full first half; DOWNLOAD adds
                    // the download percent again. Count 2, number 1, action INSTALL, download 100
                    // and install 40 give remain 0, current 70, then (70 + 200) / 4 = 67.5.
                    if ( dCurrentItem.ParentAction == DownloadItemActions.DOWNLOAD_INSTALL && dCurrentItem.IsSelected == true)
                    {
                        if (dCurrentItem.Actions == DownloadItemActions.INSTALL )
                        {
                            dProgressPercentage += (iItemCount * 100);
                        } 
                        else if (dCurrentItem.Actions == DownloadItemActions.DOWNLOAD)
                        {
                            dProgressPercentage += dCurrentItem.DownloadPercent;
                        }
                        dProgressPercentage = dProgressPercentage / (iItemCount * 2);

                        // A finished item is unchecked through an injected IsSelected false, which
                        // doUpdate_Internal also uses to enable it again. This changes the
                        // caller's dictionary in place.
                        if (dCurrentItem.IsInstalled(false))
                        {
                            if (dictChanges.ContainsKey("IsSelected"))
                            {
                                dictChanges["IsSelected"] = false;
                            }
                            else
                            {
                                dictChanges.Add("IsSelected", false);
                            }
                        }
                    }
                    else
                    {
                        // Every other mode divides by the count alone. Number 1 of 4, DOWNLOAD at
                        // 50 percent gives remain 2 and current 50, so (200 + 50) / 4 = 62.5.
                        dProgressPercentage = dProgressPercentage / iItemCount;
                        // An item downloaded in DOWNLOAD mode, or installed in INSTALL mode, is
                        // unchecked in the same way.
                        if ((dCurrentItem.ParentAction == DownloadItemActions.DOWNLOAD && dCurrentItem.IsDownloaded == true) ||
                            (dCurrentItem.ParentAction == DownloadItemActions.INSTALL && dCurrentItem.IsInstalled(false) == true))
                        {
                            if (dictChanges.ContainsKey("IsSelected"))
                            {
                                dictChanges["IsSelected"] = false;
                            }
                            else
                            {
                                dictChanges.Add("IsSelected", false);
                            }
                        }
                    }

                    if (dCurrentItem.IsUsable)
                    {
                        diToUse = dCurrentItem;
                    }

                }

                #endregion calculate current value for progress
                // Posted without waiting, at Send priority; only usable items are passed on,
                // otherwise null.
                m_MainWndDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new universalUpdateDelegate(doUpdate_Internal), dProgressPercentage, diToUse, dictChanges);
                m_lLog.WriteLogging(string.Format("Value intern: {0}%", dProgressPercentage), Logging.MessageType.Message, Logging.MessageLevel.Verbose);

        }

        /// <summary>
        /// Runs on the UI thread. The percentage is applied first, then the changes go to the given
        /// item or, when none was passed, to the current list's LastItem if it is selected. With
        /// neither, the changes are dropped.
        /// </summary>
        private void doUpdate_Internal(double dProgressPercentage, DownloadItem dCurrentItem, Dictionary<string, object> dictChanges)
        {
            UpdateActionProgressAbsolute(dProgressPercentage);

            if (dCurrentItem == null)
            {
                if (m_currentDownloadList.LastItem.IsSelected)
                {
                    dCurrentItem = m_currentDownloadList.LastItem;
                }
            }
            else if (!m_currentDownloadList.Items.Contains(dCurrentItem))
            {
                // Items reported for the first time are appended so that the view can show their
                // status.
                m_currentDownloadList.Items.Add(dCurrentItem);
            }
            // Uses the same key and type rules as internalSetCurrentStepFromThread.
            foreach (KeyValuePair<string, object> kvpEntry in dictChanges)
            {
                if (dCurrentItem == null)
                {
                    break;
                }
                switch (kvpEntry.Key)
                {
                    case "Status":
                        dCurrentItem.Status = (string)kvpEntry.Value;
                        break;
                    case "IsSelected":
                        dCurrentItem.IsSelected = (bool)kvpEntry.Value;
                        if (dCurrentItem.IsSelected == false)
                        {
                            dCurrentItem.IsEnabled = true;
                        }
                        break;
                    case "DownloadPercent":
                        dCurrentItem.DownloadPercent = (int)kvpEntry.Value;
                        break;
                    case "InstallPercent":
                        dCurrentItem.InstallPercent = (int)kvpEntry.Value;
                        break;
                    default:
                        m_lLog.WriteLogging(string.Format("{0} is not implemented yet!", kvpEntry.Key), Logging.MessageType.Error, Logging.MessageLevel.Standard);
                        break;
                }
            }
            ComponentListView.Items.Refresh();

        }
        #endregion doUpdateFromThread
        #endregion Methods for Progress Communication

        #region command delegates
        /// <summary>
        /// Signatures used with Dispatcher.BeginInvoke. The progress value, item and changes arrive
        /// as separate arguments.
        /// </summary>
        public delegate void ProgressValueDelegate(double dValue, DownloadItem diCurrent, Dictionary<string, object> dictChanges);
        public delegate void universalUpdateDelegate(double dProgressPercentage, DownloadItem dCurrentItem, Dictionary<string, object> dictChanges);

        #region command DoInitializeComponents
        /// <summary>
        /// Starts an INITIALIZE run on the worker. It runs on the UI thread, so its wait blocks the
        /// window.
        /// </summary>
        private void DoInitializeComponents()
        {
            DisableControls();
            NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_COMPONENT_INITIALIZING",m_cultureInfo);
            });
            // Polls every 500 ms. After three seconds it requests cancellation, which ends the
            // loop on the next check, so the wait lasts roughly three and a half seconds at most.
            // worker_DoWork does not look at CancellationPending, so a worker still busy then
            // makes this call log a warning and return without starting.
            DateTime dtTimeout = DateTime.Now.AddSeconds(3);

            while (worker.IsBusy && !worker.CancellationPending)
            {
                if (DateTime.Now > dtTimeout)
                {
                    worker.CancelAsync();
                }
                Thread.Sleep(500);
            }
            if( worker.IsBusy )
            {
                m_lLog.WriteLogging("Worker allready initializing!", Logging.MessageType.Warning, Logging.MessageLevel.Advanced);
                return;
            }
            // The enum argument sends worker_DoWork into its INITIALIZE case.
            worker.RunWorkerAsync(DownloadItemActions.INITIALIZE);
        }
        #endregion DoInitializeComponents

        #region command DisableControls
        /// <summary>
        /// Locks every input while a list loads or an action runs, and clears m_Done so the status
        /// text does not report a finished action during a reload.
        /// </summary>
        private void DisableControls()
        {
            // Disable user input:
            m_Done = false;
            DirectDownloadAndInstallRadioButton.IsEnabled = false;
            DownloadLocalRadioButton.IsEnabled = false;
            DownloadFolderTextBox.IsEnabled = false;
            SelectDownloadFolderButton.IsEnabled = false;
            NoDownloadRadioButton.IsEnabled = false;
            InstallFolderTextBox.IsEnabled = false;
            SelectInstallFolderButton.IsEnabled = false;
            RemovePatchRadioButton.IsEnabled = false;
            ComponentListView.IsEnabled = false;
            StartButton.IsEnabled = false;
        }
        #endregion DisableControls

        #region command EnableControls
        /// <summary>
        /// Each folder text box becomes editable only when its mode is checked; the buttons and
        /// radios are always enabled again.
        /// </summary>
        private void EnableControls()
        {
            DirectDownloadAndInstallRadioButton.IsEnabled = true;
            DownloadLocalRadioButton.IsEnabled = true;
            if (DownloadLocalRadioButton.IsChecked == true)
            {
                DownloadFolderTextBox.IsEnabled = true;
            }
            SelectDownloadFolderButton.IsEnabled = true;
            NoDownloadRadioButton.IsEnabled = true;
            if (NoDownloadRadioButton.IsChecked == true)
            {
                InstallFolderTextBox.IsEnabled = true;
            }
            RemovePatchRadioButton.IsEnabled = true;
            SelectInstallFolderButton.IsEnabled = true;
            ComponentListView.IsEnabled = true;
            StartButton.IsEnabled = true;
        }
        #endregion EnableControls

        #region command ExecuteExit
 
        /// <summary>
        /// Closing raises OnClosed, which saves the settings.
        /// </summary>
        private void ExecuteExit(object sender, ExecutedRoutedEventArgs e) 
        { 
            Close(); 
            e.Handled = true;
        } 
        /// <summary>
        /// A URL counts as existing when WebClient can download its whole body. Any exception, such
        /// as a 404, a DNS failure or a proxy error, is logged and gives false. The call blocks
        /// until the download ends.
        /// </summary>
        private bool ExistsUrl(string url)
        {
            try
            {
                WebClient client = new WebClient();
                client.DownloadString(url);
                return true;
            }
            catch (Exception webException)
            {
                m_lLog.WriteLogging("[F1] WebException: " + webException.Message, eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Standard);
                m_lLog.WriteLogging("[F1] Url: " + url, eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Standard);
            }
            return false;
        }

        /// <summary>
        /// Tries in turn the web format with the mapped culture, the web format with "en-US", the
        /// local format with each of the two, then the portal start page with the culture and with
        /// "en-US". The first URL that answers is opened through the shell; if none answers,
        /// nothing opens. Each format gets the culture name for {0}.
        /// </summary>
        private void CallHelp(string webhelpformat, string localhelpformat = null)
        {
            // The thread's UI culture goes through the same LCID round trip as in the constructor,
            // so that help pages exist for the chosen language.
            CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
            string sLCIDQuadato = Quadato.Installer.Configurations.LanguageTables.sQuadatoLanguage(ci.LCID.ToString());
            string sCILCIDPortal = Quadato.Installer.Configurations.LanguageTables.sLanguageName(sLCIDQuadato, true);
            if (sCILCIDPortal != ci.Name)
            {
                ci = new CultureInfo(sCILCIDPortal);
            }
            string sWebHelp = string.Format(webhelpformat, ci.Name);
            if (this.ExistsUrl(sWebHelp))
            {
                System.Diagnostics.Process.Start(sWebHelp);
                Thread.Sleep(100);
                return;
            }

            sWebHelp = string.Format(webhelpformat, "en-US");
            if (this.ExistsUrl(sWebHelp))
            {
                System.Diagnostics.Process.Start(sWebHelp);
                Thread.Sleep(100);
                return;
            }

            if (localhelpformat != null)
            {
                sWebHelp = string.Format(localhelpformat, ci.Name);
                if (this.ExistsUrl(sWebHelp))
                {
                    System.Diagnostics.Process.Start(sWebHelp);
                    Thread.Sleep(100);
                    return;
                }

                sWebHelp = string.Format(localhelpformat, "en-US");
                if (this.ExistsUrl(sWebHelp))
                {
                    System.Diagnostics.Process.Start(sWebHelp);
                    Thread.Sleep(100);
                    return;
                }
            }

            sWebHelp = string.Format("https://help.example/{0}/Infoportal/Infoportal.htm", ci.Name);
            if (this.ExistsUrl(sWebHelp))
            {

                System.Diagnostics.Process.Start(sWebHelp);
                Thread.Sleep(100);
                return;
            }

            sWebHelp = "https://help.example/en-US/Infoportal/Infoportal.htm";
            if (this.ExistsUrl(sWebHelp))
            {
                System.Diagnostics.Process.Start(sWebHelp);
                Thread.Sleep(100);
                return;
            }
        }
        #endregion ExecuteExit

        #region command ExecuteHelp

        /// <summary>
        /// The help page path includes the assembly's major version, so each major release opens
        /// its own help.
        /// </summary>
        private void ExecuteHelp(object sender, ExecutedRoutedEventArgs e)
        {
            CallHelp("https://help.example/{0}/Infoportal/Content/Plattform/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "/QUADATO_Help.htm#htm/downloadmanager_k_start.htm", "http://buildservice.example/help/{0}/Infoportal/Content/Plattform/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "/QUADATO_Help.htm#htm/downloadmanager_k_start.htm");
            e.Handled = true;
        }
        #endregion ExecuteHelp

        #region command ExecuteSelectDownloadFolder

        /// <summary>
        /// A confirmed folder is stored and download mode is selected, which reloads the list.
        /// </summary>
        private void ExecuteSelectDownloadFolder(object sender, ExecutedRoutedEventArgs e) 
        {
            m_lLog.WriteLogging("Calling download folder choosing...", eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Standard);

            dlg_FolderBrowser.Description = rm.GetString("IDS_SELECTLOCALFOLDER",m_cultureInfo);
            dlg_FolderBrowser.RootFolder = System.Environment.SpecialFolder.Desktop;
            dlg_FolderBrowser.ShowNewFolderButton = true;
            if (Directory.Exists(DownloadFolderTextBox.Text))
            {
                dlg_FolderBrowser.SelectedPath = DownloadFolderTextBox.Text;
            }
            // The WinForms dialog is owned through the WPF window's handle, so it stays modal to
            // this window.
            System.Windows.Forms.IWin32Window owner = new OldWindow((PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).Handle);
            if (dlg_FolderBrowser.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
            {
                s_DownloadFolder = dlg_FolderBrowser.SelectedPath;
                DownloadFolderTextBox.Text = s_DownloadFolder;
                OnClickDownloadLocal(sender, null);
            }
            else
            {
                // On cancel in download mode the list is cleared if no folder is set, or if the
                // folder exists and the list is empty or its first item's target directory
                // differs. With folder "D:\dl" and a first target "E:\x\a.msi", "E:\x" differs and
                // the list is cleared.
                if (DownloadLocalRadioButton.IsChecked == true)
                {
                    if (s_DownloadFolder.Equals(String.Empty) || (Directory.Exists(s_DownloadFolder) && (m_currentDownloadList.Items.Count == 0 || !System.IO.Path.GetDirectoryName(m_currentDownloadList.Items[0].TargetFile).Equals(s_DownloadFolder))))
                    {
                        m_currentDownloadList.Items.Clear();
                        SetStatusText();
                    }
                }
            }
            m_lLog.WriteLogging("...Folder download choosing called", eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Advanced);
        }
        #endregion ExecuteSelectDownloadFolder

        #region command ExecuteSelectInstallFolder

        /// <summary>
        /// Same flow for the install folder. On OK, install mode is selected; on cancel the first
        /// item's FullPath directory is compared with the folder.
        /// </summary>
        private void ExecuteSelectInstallFolder(object sender, ExecutedRoutedEventArgs e)
        {
            m_lLog.WriteLogging("Calling install folder choosing...", eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Standard);

            dlg_FolderBrowser.Description = rm.GetString("IDS_SELECTLOCALFOLDER",m_cultureInfo);
            dlg_FolderBrowser.RootFolder = System.Environment.SpecialFolder.Desktop;
            dlg_FolderBrowser.ShowNewFolderButton = true;
            if (Directory.Exists(InstallFolderTextBox.Text))
            {
                dlg_FolderBrowser.SelectedPath = InstallFolderTextBox.Text;
            }
            System.Windows.Forms.IWin32Window owner = new OldWindow((PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).Handle);
            if (dlg_FolderBrowser.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
            {
                s_InstallFolder = dlg_FolderBrowser.SelectedPath;
                InstallFolderTextBox.Text = s_InstallFolder;
                OnClickNoDownload(sender, null);
            }
            else
            {
                if( NoDownloadRadioButton.IsChecked == true ) 
                { 
                    if(s_InstallFolder.Equals(String.Empty) || (Directory.Exists(s_InstallFolder) && (m_currentDownloadList.Items.Count == 0 || !Path.GetDirectoryName(m_currentDownloadList.Items[0].FullPath).Equals(s_InstallFolder))))
                    {
                        m_currentDownloadList.Items.Clear();
                        SetStatusText();
                    }
                }
            }

            m_lLog.WriteLogging("...Folder install choosing called", eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Advanced);

            if (e != null) e.Handled = true;
        }
        #endregion ExecuteSelectInstallFolder

        #region command ExecuteStart

        /// <summary>
        /// The checked radio decides which action the worker runs. Each branch shows the begin text
        /// with the selected count, sets the bar maximum from the current list's Actions and locks
        /// the input before starting. If no radio is checked, the bar is shown but nothing starts.
        /// </summary>
        private void ExecuteStart(object sender, ExecutedRoutedEventArgs e)
        {
            ActionProgress.Visibility = Visibility.Visible;
            if (DownloadLocalRadioButton.IsChecked == true)
            {
                NumberOfComponentsTextBlock.Text = string.Format(rm.GetString("IDS_BEGINDOWNLOAD",m_cultureInfo), m_currentDownloadList.SelectedItems.Count.ToString());
                SetActionProgressMaximum();
                DisableControls();
                worker.RunWorkerAsync(DownloadItemActions.DOWNLOAD);
            }
            else if (DirectDownloadAndInstallRadioButton.IsChecked == true)
            {
                NumberOfComponentsTextBlock.Text = string.Format(rm.GetString("IDS_BEGINDOWNLOAD",m_cultureInfo), m_currentDownloadList.SelectedItems.Count.ToString());
                SetActionProgressMaximum();
                DisableControls();
                worker.RunWorkerAsync(DownloadItemActions.DOWNLOAD_INSTALL);
            } 
            else if (NoDownloadRadioButton.IsChecked == true)
            {
                NumberOfComponentsTextBlock.Text = string.Format(rm.GetString("IDS_BEGININSTALL",m_cultureInfo), m_currentDownloadList.SelectedItems.Count.ToString());
                SetActionProgressMaximum();
                DisableControls();
                worker.RunWorkerAsync(DownloadItemActions.INSTALL);
            }
            else if (RemovePatchRadioButton.IsChecked == true)
            {
                string sPatchRemoveWarning1 = rm.GetString("ID_WarningPatchRemove_1", m_cultureInfo);
                string sPatchRemoveWarning2 = rm.GetString("ID_WarningPatchRemove_2", m_cultureInfo);
                // Remove patch needs a Yes in the warning box; No hides the bar again and starts
                // nothing.
                if (MessageBox.Show(sPatchRemoveWarning1 + "\r\n\r\n" + sPatchRemoveWarning2, this.Title, MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    ActionProgress.Visibility = Visibility.Hidden;
                    return;
                }
                NumberOfComponentsTextBlock.Text = string.Format(rm.GetString("IDS_BEGINREMOVEPATCH",m_cultureInfo), m_currentDownloadList.SelectedItems.Count.ToString());
                SetActionProgressMaximum();
                DisableControls();
                worker.RunWorkerAsync(DownloadItemActions.REMOVE_PATCH);
            }            
            e.Handled = true;
        }
        #endregion ExecuteStart

        #region command ExecuteUpdateComponents

        /// <summary>
        /// Rebuilds the current list for the checked mode and shows the wait cursor. The cursor is
        /// reset here when the rebuild finishes at once, or by the completion handler when an
        /// INITIALIZE runs.
        /// </summary>
        private void ExecuteUpdateComponents(object sender, ExecutedRoutedEventArgs e) 
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            // Install mode drops all lists and filters. A version argument becomes the only
            // filter, otherwise the installed versions do. A reload starts only if the install
            // folder exists; the controls are enabled again right away.
            if (NoDownloadRadioButton.IsChecked == true)
            {
                m_lLog.WriteLogging(String.Format("Option switched to {0}", DownloadItemActions.INSTALL.ToString()), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Advanced);
                m_VersionFilter.Clear();
                m_currentDownloadList.Items.Clear();
                m_localDownloadList.Items.Clear();
                if (m_commandlineArgs.ContainsKey("version"))
                {
                    m_VersionFilter.Add(m_commandlineArgs["version"]);
                }
                else
                {
                    foreach (string sVersionFilter in Products.GetInstalledVersions())
                    {
                        m_VersionFilter.Add(sVersionFilter);
                    }
                }
                if (Directory.Exists(InstallFolderTextBox.Text))
                {
                    DoInitializeComponents();
                }
                m_currentDownloadList.Actions = DownloadItemActions.INSTALL;
                DirectDownloadAndInstallRadioButton.IsEnabled = true;
                DownloadLocalRadioButton.IsEnabled = true;
                NoDownloadRadioButton.IsEnabled = true;

                SetStatusText();
                EnableControls();
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
            else if (DirectDownloadAndInstallRadioButton.IsChecked == true)
            {
                m_lLog.WriteLogging(String.Format("Option switched to {0}", DownloadItemActions.DOWNLOAD_INSTALL.ToString()), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Advanced);
                m_VersionFilter.Clear();
                if (m_commandlineArgs.ContainsKey("version"))
                {
                    m_VersionFilter.Add(m_commandlineArgs["version"]);
                }
                else
                {
                    foreach (string sVersionFilter in Products.GetInstalledVersions())
                    {
                        m_VersionFilter.Add(sVersionFilter);
                    }
                }
                // Download-and-install reuses a filled server list through OnItemsInitialized and
                // reloads only when it is empty.
                if (m_quadatoDownloadList.Items.Count == 0)
                {
                    DoInitializeComponents();
                }
                else
                {
                    m_quadatoDownloadList.Actions = DownloadItemActions.DOWNLOAD_INSTALL;
                    m_lLog.WriteLogging("Updating items...", eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Advanced);

                    OnItemsInitialized(true);

                    DirectDownloadAndInstallRadioButton.IsEnabled = true;
                    DownloadLocalRadioButton.IsEnabled = true;
                    NoDownloadRadioButton.IsEnabled = true;

                    SetStatusText();
                    EnableControls();
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }
            }
            else
            {
                m_lLog.WriteLogging(String.Format("Option switched to {0}", DownloadItemActions.DOWNLOAD.ToString()), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Advanced);

                // Any other state, remove patch included, starts from the saved version filter
                // plus the version argument.
                m_VersionFilter.Clear();
                foreach (string sVersionFilter in Properties.Settings.Default.VersionFilter)
                {
                    m_VersionFilter.Add(sVersionFilter);
                }
                SetCommandlineFilter();
                if (m_quadatoDownloadList.Items.Count == 0)
                {
                    DoInitializeComponents();
                }
                else
                {
                    m_quadatoDownloadList.Actions = DownloadItemActions.DOWNLOAD;
                    m_lLog.WriteLogging("Updating items...", eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Advanced);

                    OnItemsInitialized(true);

                    DirectDownloadAndInstallRadioButton.IsEnabled = true;
                    DownloadLocalRadioButton.IsEnabled = true;
                    NoDownloadRadioButton.IsEnabled = true;

                    SetStatusText();
                    EnableControls();
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }
            }
        }
        #endregion ExecuteUpdateComponents

        #region progress bar command InitActionProgress
        /// <summary>
        /// The maximum becomes the number of selected items in the view's source; the value goes
        /// back to 0. The overloads below take a fixed maximum in its place and also show the bar.
        /// </summary>
        private void InitActionProgress()
        {
            m_lLog.WriteLogging("Initializing progress...", eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Standard);

            this.progressinfo.ProgressMaximum = 0;
            foreach (object oItem in ComponentListView.ItemsSource)
            {
                if (((DownloadItem)oItem).IsSelected)
                {
                    this.progressinfo.ProgressMaximum++;
                }
            }
            this.progressinfo.ProgressValue = 0;

            m_lLog.WriteLogging("...Progress initialized", eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Advanced);
        }

        private void InitActionProgress(int Maximum)
        {
            InitActionProgress((double)Maximum);
        }
        private void InitActionProgress(long Maximum)
        {
            InitActionProgress((double)Maximum);
        }
        private void InitActionProgress(double Maximum)
        {
            m_lLog.WriteLogging("Initializing progress...", eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Advanced);

            this.progressinfo.ProgressMaximum = Maximum;
            this.progressinfo.ProgressValue = 0;
            ActionProgress.Visibility = Visibility.Visible;

            m_lLog.WriteLogging("...Progress initialized", eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Advanced);
        }
        #endregion progress bar command InitActionProgress

        #region progress bar command SetActionProgressMaximum
        /// <summary>
        /// The maximum is counted in item steps. INSTALL counts items to install,
        /// download-and-install counts twice the items to download (one download and one install
        /// half each), and any other mode counts the items to download: three items give 6 in
        /// download-and-install and 3 otherwise.
        /// </summary>
        private void SetActionProgressMaximum()
        {
            switch (m_currentDownloadList.Actions)
            {
                case DownloadItemActions.INSTALL:
                    this.progressinfo.ProgressMaximum = m_currentDownloadList.ItemsToInstall.Count;
                    break;
                case DownloadItemActions.DOWNLOAD_INSTALL:
                    this.progressinfo.ProgressMaximum = m_currentDownloadList.ItemsToDownload.Count * 2;
                    break;
                default:
                    this.progressinfo.ProgressMaximum = m_currentDownloadList.ItemsToDownload.Count;
                    break;
            }
            this.progressinfo.ProgressValue = 0;
            m_lLog.WriteLogging(string.Format("Progress with {0} initialized!", this.progressinfo.ProgressMaximum), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Standard);
        }
        #endregion progress bar command SetActionProgressMaximum

        #region progress bar command UpdateActionProgress

        /// <summary>
        /// Moves the bar forward in whole-item steps plus a fraction; the value never goes back.
        /// ValueToAdd 0 marks the start of a phase and sets the matching begin text. Only fractions
        /// strictly between 0 and 1 are added.
        /// </summary>
        private void UpdateActionProgress(DownloadItemActions Action, double ValueToAdd)
        {
            double newProgress = 0;
            System.Collections.Generic.Dictionary<string, DownloadItem> TotalItems = m_currentDownloadList.ItemsToInstall;
            System.Collections.Generic.Dictionary<string, DownloadItem> RemainItems = m_currentDownloadList.ItemsToDownload;

            switch (m_currentDownloadList.Actions)
            {
                case DownloadItemActions.DOWNLOAD:
                    {
                        if (ValueToAdd == 0)
                        {
                            NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)delegate()
                            {
                                this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_BEGINDOWNLOAD",m_cultureInfo);
                            });
                        }
                        // Done items are the maximum minus those still to download, less one while
                        // the last item is unfinished. Max 5, 2 remaining, last item below 100 and
                        // ValueToAdd 0.4 give 5 - 2 - 1 + 0.4 = 2.4.
                        newProgress = progressinfo.ProgressMaximum - RemainItems.Count;
                        if (m_currentDownloadList.LastItem.DownloadPercent < 100)
                        {
                            newProgress--;
                        }

                        if (ValueToAdd > 0 && ValueToAdd < 1)
                        {
                            newProgress += ValueToAdd;
                        }

                        if (progressinfo.ProgressValue < newProgress)
                        {
                            progressinfo.ProgressValue = newProgress;
                            m_lLog.WriteLogging(String.Format("Progress set to {0} of {1}!", progressinfo.ProgressValue, progressinfo.ProgressMaximum), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Verbose);
                        }
                    }
                    break;
                case DownloadItemActions.INSTALL:
                    {
                        if (ValueToAdd == 0)
                        {
                            NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)delegate()
                            {
                                this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_BEGININSTALL",m_cultureInfo);
                            });
                        }
                        // With a fraction the running item counts as unfinished: max 4, 1 left to
                        // install and 0.5 give 4 - 1 - 1 + 0.5 = 2.5.
                        newProgress = progressinfo.ProgressMaximum - TotalItems.Count;
                        if (ValueToAdd > 0 && ValueToAdd < 1)
                        {
                            newProgress--;
                        }
                        if (ValueToAdd > 0 && ValueToAdd < 1)
                        {
                            newProgress += ValueToAdd;
                        }

                        if (progressinfo.ProgressValue < newProgress)
                        {
                            progressinfo.ProgressValue = newProgress;
                            m_lLog.WriteLogging(String.Format("Progress set to {0} of {1}!", progressinfo.ProgressValue, progressinfo.ProgressMaximum), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Verbose);
                        }
                    }
                    break;
                case DownloadItemActions.DOWNLOAD_INSTALL:
                    {
                        if (ValueToAdd == 0)
                        {
                            if (Action == DownloadItemActions.INSTALL)
                            {
                                NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)delegate()
                                {
                                    this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_BEGININSTALL",m_cultureInfo);
                                });
                            }
                            else
                            {
                                NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)delegate()
                                {
                                    this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_BEGINDOWNLOAD",m_cultureInfo);
                                });
                            }
                        }
                        // The first half of the maximum covers downloads and the second half
                        // installs.
                        double dHalve = progressinfo.ProgressMaximum / 2;

                        foreach (KeyValuePair<string, DownloadItem> kvpEntry in TotalItems)
                        {
                            if (kvpEntry.Value.DownloadPercent < 100)
                            {
                                DownloadItem di = kvpEntry.Value;
                                break;
                            }
                        }
                        if (Action == DownloadItemActions.DOWNLOAD)
                        {
                            // Max 6 gives a half of 3; with 2 left and 0.5 the value is 3 - 2 + 1
                            // + 0.5 = 2.5.
                            newProgress = dHalve - RemainItems.Count  + 1 ;

                            if (ValueToAdd > 0 && ValueToAdd < 1)
                            {
                                newProgress += ValueToAdd;
                            }

                            if (progressinfo.ProgressValue < newProgress)
                            {
                                progressinfo.ProgressValue = newProgress;
                                m_lLog.WriteLogging(String.Format("Progress set to {0} of {1}!", progressinfo.ProgressValue, progressinfo.ProgressMaximum), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Verbose);
                            }
                        }
                        else
                        {
                            // The install phase sits on top of the first half: max 6, 1 left and
                            // 0.5 give 3 - 1 + 0.5 - 1 + 3 = 4.5.
                            newProgress = dHalve - TotalItems.Count;
                            if (ValueToAdd > 0 && ValueToAdd < 1)
                            {
                                newProgress += ValueToAdd - 1;
                            }
                            newProgress += dHalve;

                            if (progressinfo.ProgressValue < newProgress)
                            {
                                progressinfo.ProgressValue = newProgress;
                                m_lLog.WriteLogging(String.Format("Progress set to {0} of {1}!", progressinfo.ProgressValue, progressinfo.ProgressMaximum), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Verbose);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The percentage is applied to the current maximum. A maximum of 0, or one below the
        /// current value, is reset to 100 first; max 6 with 62.5 percent gives 3.75.
        /// </summary>
        private void UpdateActionProgressAbsolute(double dProgressPercentage)
        {
            if (ActionProgress.Visibility != Visibility.Visible)
            {
                ActionProgress.Visibility = Visibility.Visible;
            }
            if (progressinfo.ProgressMaximum < progressinfo.ProgressValue || progressinfo.ProgressMaximum == 0)
            {
                progressinfo.ProgressMaximum = 100;
            }

            progressinfo.ProgressValue = (progressinfo.ProgressMaximum * dProgressPercentage / 100);
        }
        #endregion progress bar command UpdateActionProgress

        #region progress bar command DoneActionProgress
        /// <summary>
        /// Fills the bar and hides it; the next action shows it again.
        /// </summary>
        private void DoneActionProgress()
        {
            this.progressinfo.ProgressValue = this.progressinfo.ProgressMaximum;
            this.ActionProgress.Visibility = Visibility.Hidden;
            m_lLog.WriteLogging(string.Format("Progress finished!"), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Extended);
        }
        #endregion progress bar command ActionProgress

        #region command SetDownloadAndInstall

        /// <summary>
        /// Also sets the server list's Actions. The current list is cleared only when the mode
        /// actually changes, and neither folder text box is editable in this mode.
        /// </summary>
        private void SetDownloadAndInstall()
        {
            m_quadatoDownloadList.Actions = DownloadItemActions.DOWNLOAD_INSTALL;
            if (m_diaCurrentAction != DownloadItemActions.DOWNLOAD_INSTALL)
            {
                m_diaCurrentAction = DownloadItemActions.DOWNLOAD_INSTALL;
                m_currentDownloadList.Items.Clear();
                ComponentListView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    ComponentListView.Items.Refresh();
                });
            }
            DirectDownloadAndInstallRadioButton.IsChecked = true;
            DownloadLocalRadioButton.IsChecked = false;
            DownloadFolderTextBox.IsEnabled = false;
            NoDownloadRadioButton.IsChecked = false;
            InstallFolderTextBox.IsEnabled = false;
            RemovePatchRadioButton.IsChecked = false;

            string sQuadatoDownloadSource = Properties.Settings.Default.QuadatoDownloadSource;
            // Below debug level 4 the log shows a fixed label instead of the configured source.
            if (Properties.Settings.Default.DebugLevel < 4)
            {
                sQuadatoDownloadSource = "{QUADATO Download Server}";
            }
            m_lLog.WriteLogging(string.Format("Download source: {0}", sQuadatoDownloadSource), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Extended);
            m_lLog.WriteLogging(string.Format("Download target: {0}", DownloadHelper.GetDownloadFolder()), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Extended);
            m_lLog.WriteLogging(string.Format("Installation source: {0}", DownloadHelper.GetDownloadFolder()), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Extended);
        }
        #endregion SetDownloadAndInstall

        #region command SetDownload
        /// <summary>
        /// Only the download folder is editable here; the server list is switched to DOWNLOAD.
        /// </summary>
        private void SetDownload()
        {
            m_quadatoDownloadList.Actions = DownloadItemActions.DOWNLOAD;
            if (m_diaCurrentAction != DownloadItemActions.DOWNLOAD)
            {
                m_diaCurrentAction = DownloadItemActions.DOWNLOAD;
                m_currentDownloadList.Items.Clear();
                ComponentListView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    ComponentListView.Items.Refresh();
                });
            }
            DirectDownloadAndInstallRadioButton.IsChecked = false;
            DownloadLocalRadioButton.IsChecked = true;
            DownloadFolderTextBox.IsEnabled = true;
            NoDownloadRadioButton.IsChecked = false;
            InstallFolderTextBox.IsEnabled = false;
            RemovePatchRadioButton.IsChecked = false;

            m_lLog.WriteLogging(string.Format("Download target: {0}", s_DownloadFolder), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Extended);
        }
        #endregion SetDownload

        #region command SetInstall

        /// <summary>
        /// Also clears the local list on a mode change. The server list's Actions stays as it was,
        /// since this mode does not read from it.
        /// </summary>
        private void SetInstall()
        {
            if (m_diaCurrentAction != DownloadItemActions.INSTALL)
            {
                m_diaCurrentAction = DownloadItemActions.INSTALL;
                m_currentDownloadList.Items.Clear();
                m_localDownloadList.Items.Clear();
                ComponentListView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    ComponentListView.Items.Refresh();
                });
            }
            DirectDownloadAndInstallRadioButton.IsChecked = false;
            DownloadLocalRadioButton.IsChecked = false;
            DownloadFolderTextBox.IsEnabled = false;
            NoDownloadRadioButton.IsChecked = true;
            InstallFolderTextBox.IsEnabled = true;
            RemovePatchRadioButton.IsChecked = false;
            m_lLog.WriteLogging(string.Format("Installation source: {0}", s_InstallFolder), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Extended);
        }
        #endregion SetInstall

        #region command SetRemovePatch

        /// <summary>
        /// Both the server list and the patch list are switched to REMOVE_PATCH, and neither folder
        /// text box is editable.
        /// </summary>
        private void SetRemovePatch()
        {
            m_quadatoDownloadList.Actions = DownloadItemActions.REMOVE_PATCH;
            m_removepatchDownloadList.Actions = DownloadItemActions.REMOVE_PATCH;
            if (m_diaCurrentAction != DownloadItemActions.REMOVE_PATCH)
            {
                m_diaCurrentAction = DownloadItemActions.REMOVE_PATCH;
                m_currentDownloadList.Items.Clear();
                m_localDownloadList.Items.Clear();
                ComponentListView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    ComponentListView.Items.Refresh();
                });
            }
            DirectDownloadAndInstallRadioButton.IsChecked = false;
            DownloadLocalRadioButton.IsChecked = false;
            DownloadFolderTextBox.IsEnabled = false;
            NoDownloadRadioButton.IsChecked = false;
            InstallFolderTextBox.IsEnabled = false;
            RemovePatchRadioButton.IsChecked = true;
            m_lLog.WriteLogging(string.Format("Remove Patch"), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Extended);
        }
        #endregion SetRemovePatch

        #region command SetStatusText
        /// <summary>
        /// Treats the list as having content when the view has rows or install mode is checked.
        /// </summary>
        private void SetStatusText()
        {
            this.SetStatusText(ComponentListView.Items.Count > 0 || NoDownloadRadioButton.IsChecked == true);
        }
        /// <summary>
        /// Without content it shows no-components, or not-reachable after errors. With content it
        /// shows done or the generic error (with the log file name) after an action, or else the
        /// number of items. While items exist and no action has finished, the select-and-start hint
        /// is appended and Start is enabled.
        /// </summary>
        private void SetStatusText(bool bResult)
        {
            if (!bResult) // Es stehen keine Pakete zur Verfügung
            {
                if (!m_bErrorsOccured)
                {
                    NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                    {
                        this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_NOCOMPONENTS",m_cultureInfo);
                    });
                }
                else
                {
                    NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                    {
                        this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_ERROR_NotReachable",m_cultureInfo);
                    });
                }
            }
            else
            {
                if (m_Done)
                {
                    if (!m_bErrorsOccured)
                    {
                        NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                        {
                            this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_DONE",m_cultureInfo);
                        });
                    }
                    else
                    {
                        NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                        {
                            this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_Error_Generic",m_cultureInfo).Replace("%LOGFILE%", m_lLog.LogFileName);
                        });
                    }
                }
                else if (m_currentDownloadList.Items.Count == 0)
                {
                    NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                    {
                        this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_NOCOMPONENTS",m_cultureInfo);
                    });
                }
                else if (m_currentDownloadList.Items.Count == 1)
                {
                    NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                    {
                        this.NumberOfComponentsTextBlock.Text = this.rm.GetString("IDS_ONECOMPONENTAVAILABLE",m_cultureInfo);
                    });
                }
                else
                {
                    NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                    {
                        this.NumberOfComponentsTextBlock.Text = String.Format(rm.GetString("IDS_COMPONENTSAVAILABLE",m_cultureInfo), m_currentDownloadList.Items.Count.ToString());
                    });
                }
            }

            if (m_currentDownloadList.Items.Count > 0 && !m_Done)
            {
                NumberOfComponentsTextBlock.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    this.NumberOfComponentsTextBlock.Text += " " + rm.GetString("IDS_SELECTCOMPONENTSANDSTART",m_cultureInfo);
                });

                StartButton.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    this.StartButton.IsEnabled = true;
                });
            }
        }
        #endregion SetStatusText



        #region command SetCommandlineFilter
        private void SetCommandlineFilter()
        {
            // add version param from commandline
            if (m_commandlineArgs.ContainsKey("version"))
            {
                foreach (string sVersion_Filter in m_commandlineArgs["version"].Split(new Char[] { ';' }))
                {
                    string sVersionFilterToAdd = sVersion_Filter;

                    if (sVersionFilterToAdd.Split(new Char[] { '.' }).Length > 3)
                    {
                        sVersionFilterToAdd = sVersionFilterToAdd.Substring(0, sVersionFilterToAdd.LastIndexOf('.'));
                    }
                    bool bAdd = false;
                    for (int iCount = 0; iCount < m_VersionFilter.Count; iCount++)
                    {
                        if (sVersion_Filter.IndexOf(m_VersionFilter[iCount]) > -1)
                        {
                            m_VersionFilter[iCount] = sVersionFilterToAdd;
                            bAdd = true;
                        }
                    }
                    // With saved filter {"5."}, an argument "6.0.1" does not contain "5.", so it
                    // is not added.
                    for (int iCount = 0; iCount < Properties.Settings.Default.VersionFilter.Count; iCount++)
                    {
                        if (sVersion_Filter.IndexOf(Properties.Settings.Default.VersionFilter[iCount]) == -1)
                        {
                            bAdd = true;
                        }
                    }
                    if (!bAdd)
                    {
                        m_VersionFilter.Add(sVersion_Filter);
                    }
                }
            }
        }
        /// <summary>
        /// Re-filters the current list by the installed product information. Entries have the form
        /// "version|target"; when all entries share one target it is used, otherwise the target is
        /// empty. "5.1.0|x64" and "5.2.0|x64" give "x64", and adding "5.2.0|Win32" gives empty.
        /// </summary>
        private void FilterListView()
        {
            StringCollection VersionFilter  = Products.GetInstalledInfos();
            string sTargetSystem            = string.Empty;
            foreach (string sInstalledInfo in VersionFilter)
            {
                string[] sInstalledInfoData = sInstalledInfo.Split(new Char[] { '|' });
                if (sInstalledInfoData.Length > 1 && sTargetSystem.Equals(string.Empty))
                {
                    sTargetSystem = sInstalledInfoData[1];
                }
                else if (!sTargetSystem.Equals(sInstalledInfoData[1]))
                {
                    sTargetSystem = string.Empty;
                    break;
                }
            }

            // The list is copied out to a temporary helper and back with the same filter, then
            // rebound; the log notes the counts when the filter removed items.
            DownloadHelper dhTemp = new DownloadHelper(this);
            int iItems = m_currentDownloadList.Items.Count;
            m_currentDownloadList.CopyTo(dhTemp, VersionFilter, sTargetSystem);

            dhTemp.CopyTo(m_currentDownloadList, VersionFilter, sTargetSystem);
            dhTemp = null;
            if (!iItems.Equals(m_currentDownloadList.Items.Count))
            {
                m_lLog.WriteLogging(String.Format("Items are filtered by {0} ({1}/{2})", VersionFilter, m_currentDownloadList.Items.Count, iItems), eDownloadManager.Logging.MessageType.Message, eDownloadManager.Logging.MessageLevel.Standard);
            }
            this.DataContext = m_currentDownloadList.Items;
            ComponentListView.Items.Refresh();
        }
        #endregion SetCommandlineFilter

        #region GUI
        /// <summary>
        /// Picks a dark or light style file and loads it in place of the window's merged
        /// dictionaries.
        /// </summary>
        private void SetGuiTheme()
        { 
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            string s_GuiVersion = version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString();
            string ThemeFileName = "SetupStylesDark.xaml"; // Default Dark

            Microsoft.Win32.RegistryKey key;

            // The per-version key is named from the assembly's major.minor.build. Its
            // GuiColorScheme value "1" means dark and "2" means light; "0", or a missing key,
            // falls through to the Windows app theme below.
            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Quadato\\Quadato W3\\" + s_GuiVersion);

            if (key != null)
            {
                Object o = key.GetValue("GuiColorScheme");
                if (o != null)
                {
                    if (o.ToString().Equals("0"))
                    {
                        ThemeFileName = "0";
                    }
                    if (o.ToString().Equals("1"))
                    {
                        ThemeFileName = "SetupStylesDark.xaml";
                    }
                    if (o.ToString().Equals("2"))
                    {
                        ThemeFileName = "SetupStylesLight.xaml";
                    }
                }
            }

            // Windows' AppsUseLightTheme set to 1 gives light and any other value dark; if that
            // value cannot be read, the earlier choice stays.
            if (key == null || ThemeFileName.Equals("0"))
            {
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize");
               
                if (key != null)
                {
                    Object o = key.GetValue("AppsUseLightTheme");
                    if (o != null)
                    {
                        if (o.ToString().Equals("1"))
                        {
                            ThemeFileName = "SetupStylesLight.xaml";
                        }
                        else
                        {
                            ThemeFileName = "SetupStylesDark.xaml";
                        }
                    }
                }
            }

            // The "0" marker is never a file name, so it falls back to the dark style.
            if (ThemeFileName == null || ThemeFileName.Equals(string.Empty) || ThemeFileName.Equals("0"))
            {
                ThemeFileName = "SetupStylesDark.xaml";
            }

            // The style file is loaded as a relative pack resource; the layout is updated so the
            // new styles show at once.
            this.Resources.MergedDictionaries.Clear();
            ResourceDictionary resource = Application.LoadComponent(new Uri(ThemeFileName, UriKind.Relative)) as ResourceDictionary;
            this.Resources.MergedDictionaries.Add(resource);
            this.UpdateLayout();
        }
        #endregion GUI

        #endregion command Event-Handling
        #endregion

    }
}
