/*
 * Keeps one process-wide receiver that registers with the batch server client. It turns server and
 * job responses into status texts and job list entries in a shared dialog data object, and it
 * raises popups and notifications when jobs finish. Init must run first: it registers the
 * receiver, then InitDialogData resets per-queue state and reads the client's init error, and
 * InitDialogSettings loads user rights and settings. Responses may arrive on any thread, and both
 * receive methods hand them to the dispatcher captured when the instance was created. Server
 * responses set the flags that calcStatusTexts ranks into one status line. Job responses are
 * removed, auto-deleted, or added and updated after HandleDoneJobs decides on popups and Remove
 * commands.
 */
using System;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using System.Windows.Threading;
using Quadato.BatchServer;
using Quadato.BatchServer.Client;
using System.Timers;
using System.Collections.Generic;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.System;

namespace Quadato.IxmeZo.BSClientGui
{
    public class ClientReceiver : IClientReceiver
    {
        /// <summary>
        /// The first access creates the instance, so the thread that first reads this property
        /// becomes the thread all responses are dispatched to.
        /// </summary>
        public static ClientReceiver Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ClientReceiver();
                }

                return m_Instance;
            }
        }
        private ClientReceiver()
        {
            // Used by the receive methods to run their handlers on this thread.
            m_MainThreadDispatcher = Dispatcher.CurrentDispatcher;
            m_Progress = new MUMReceiver();
        }

        /// <summary>
        /// Registration and setup run only once; every later call returns false until ResetInit
        /// clears the flag. The receiver is registered before the dialog data and settings are
        /// loaded.
        /// </summary>
        public bool Init()
        {
            if (!m_bInitDone)
            {
                m_bInitDone = true;
                m_bRegistered = true;
                BSClient.Instance.RegisterClientReceiver(this);
                InitDialogData(false);
                InitDialogSettings();
                return true;
            }
            return false;
        }


        /// <summary>
        /// Only clears the once-flag, so the next Init repeats registration and setup; the
        /// registered flag is left as it is.
        /// </summary>
        public void ResetInit()
        {
            m_bInitDone = false;
        }

        /// <summary>
        /// Unregisters only while registered, so a second call does nothing.
        /// </summary>
        public void Exit()
        {
            if (m_bRegistered)
            {
                BSClient.Instance.UnRegisterClientReceiver(this);
                m_bRegistered = false;
            }
        }

        /// <summary>
        /// Signatures used to pass the internal handlers to the dispatcher's BeginInvoke.
        /// </summary>
        public  delegate void ReceiveServerResponseDelegate(BSServerResponse serverResponse);
        public  delegate void ReceiveResponseDelegate(BSResponse response);

        public void InitDialogSettings()
        {
            UserRights rights = new UserRights();
            m_currentUser = rights.GetUser();
            // When user rights are not checked at all, every user is treated as able to change all
            // jobs; otherwise the named right decides.
            if (rights.CheckUserRights())
            {
                m_bUserCanChangeAllJobs = rights.CheckRightFor("CanChangeAllJobsAction");
            }
            else
            {
                m_bUserCanChangeAllJobs = true;
            }

            Settings settings = new Settings();
            // do not use these Settings, available for users, implement your own interface!
            m_bShowPopupsAlways = settings.GetBoolSetting("USER.Quadato@BSClientLog.ShowAllPopups", 0);
            m_bShowPopup = settings.GetBoolSetting("USER.Quadato@BSClientLog.ShowPopup", 0);
            m_bAutoRemoveProcessed = settings.GetBoolSetting("USER.Quadato@BSClientLog.AutoRemoveProcessed", 0);
            // A false value here makes calcStatusTexts show the inactive text, whatever else is
            // known about the server.
            m_bActive = settings.GetBoolSetting("USER.AF.BatchActionManager.Active", 0);


            m_Progress.init();

            m_DialogData.PercentVisible = m_Progress.ProgressActive();

            // Refreshes only the init text; the status line is left for the next server response.
            calcStatusTexts(true, false, "", "");
        }

        /// <summary>
        /// With bQueueChanged true, clears the job list and every server-derived flag so state from
        /// the previous queue cannot show in the new status, and then recalculates the status line
        /// too. Init passes false, which only reinitialises the client and refreshes the init text.
        /// </summary>
        public void InitDialogData(bool bQueueChanged)
        {
            bool bNewQueue = false;
            if (bQueueChanged)
            {
                m_DialogData.Cleanup();

                m_bHasPath = false;
                m_strServerVersion = string.Empty;
                m_bVersionMatches = false;
                m_bBatchServerStop = false;
                m_bBatchServerStopMessage = "";
                m_bBatchServerError = false;
                m_strBatchServerErrorMessage = "";
                m_bServerPaused = false;
                bNewQueue = true;
            }

            // The concrete client may be absent, and then m_InitError keeps its previous value.
            if (BSConcreteClient.getInstance() != null)
            {
                BSConcreteClient.getInstance().init();
                m_InitError = BSConcreteClient.getInstance().getinitError();
            }

            calcStatusTexts(true, bNewQueue, "", "");
        }

        /// <summary>
        /// Ranks problems in a fixed order and shows only the first: inactive, client init error,
        /// server stop, server error, no job path, no version, version mismatch. Example: active,
        /// no init error and a path received but an empty version gives the no-version text, even
        /// if the version would also differ later. Without a problem the init text is the OK
        /// resource and the status line uses newServerStatus when it is non-empty; with a problem
        /// both show the problem text.
        /// </summary>
        public void calcStatusTexts(bool bCalcInitText, bool bCalcStatusText, string newServerStatus, string newServerQuadatoState)
        {
            bool bProblem = true;

            string InitStatusText = string.Empty;
            if (!m_bActive)
            {
                InitStatusText = Properties.Resources.SettingsDialogStateInactiv;
            }
            else if (m_InitError.Length > 0)
            {
                InitStatusText = m_InitError;
            }
            else if (m_bBatchServerStop)
            {
                InitStatusText = m_bBatchServerStopMessage;
            }
            else if (m_bBatchServerError)
            {
                InitStatusText = m_strBatchServerErrorMessage;
            }
            else if (!m_bHasPath)
            {
                InitStatusText = Properties.Resources.InitNoPathReceived;
            }
            else if (string.IsNullOrEmpty(m_strServerVersion))
            {
                InitStatusText = Properties.Resources.InitNoVersionReceived;
            }
            else if (!m_bVersionMatches)
            {
                InitStatusText = string.Format(Properties.Resources.VersionDiffers, m_strServerVersion);
            }
            else
            {
                bProblem = false;
            }
            // Kept separate so the init text can read OK while InitStatusText is still replaced by
            // the server's own status below.
            string localInitStatusText = InitStatusText;
            if (!bProblem)
            {
                localInitStatusText = Properties.Resources.SettingsDialogStateOk;
            }

            if (bCalcInitText)
            {
                m_DialogData.InitStatusText = localInitStatusText;
            }

            if (!bProblem && newServerStatus.Length > 0)
            {
                InitStatusText = newServerStatus;
            }

            if (bCalcStatusText)
            {
                string StatusText = Properties.Resources.Status;
                // The status resource is formatted with the chosen text as its first argument; the
                // second line always uses the last parameter, whatever problem was found.
                StatusText = string.Format(StatusText, InitStatusText);

                m_DialogData.StatusText = StatusText;

                StatusText = Quadato.IxmeZo.BSClientGui.Properties.Resources.QuadatoStatus;
                StatusText = string.Format(StatusText, newServerQuadatoState);

                m_DialogData.QuadatoStatusText = StatusText;
            }
        }

        public bool CurrentUserIsAdmin
        {
            get
            {
                return m_bUserCanChangeAllJobs;
            }
        }

        /// <summary>
        /// Admins may change any job; other users only jobs whose user string equals the current
        /// user exactly, as string equality is ordinal and case-sensitive.
        /// </summary>
        public bool UserCanChange(string strUser)
        {
            return ((m_bUserCanChangeAllJobs) || (m_currentUser == strUser));
        }

        public string CurrentUser
        {
            get
            {
                return m_currentUser;
            }
        }

        /// <summary>
        /// Each server response also resets this to false unless the server is paused or pausing.
        /// </summary>
        public bool ServerPaused
        {
            get
            {
                return m_bServerPaused;
            }
            set
            {
                if (value != m_bServerPaused)
                {
                    m_bServerPaused = value;
                }
            }
        }

        public BSClientDialogData DialogData
        {
            get
            {
                return m_DialogData;
            }
        }

        private bool m_bShowPopup = true;
        private string m_InitError = string.Empty;

        private string m_strServerVersion = string.Empty;
        private string m_bBatchServerStopMessage = "";
        private string m_strBatchServerErrorMessage = "";

        BSClientDialogData m_DialogData = new BSClientDialogData();

        /// <summary>
        /// Runs at once on the dispatcher thread; from any other thread it queues the handler at
        /// Send priority, the highest, and returns without waiting.
        /// </summary>
        public void ReceiveServerResponse(BSServerResponse serverResponse)
        {
            if (m_MainThreadDispatcher.CheckAccess())
            {
                ReceiveServerResponse_internal(serverResponse);
            }
            else
            {
                m_MainThreadDispatcher.BeginInvoke(DispatcherPriority.Send,
                                                        new ClientReceiver.ReceiveServerResponseDelegate(ReceiveServerResponse_internal),
                                                        serverResponse);
            }

        }

        public void ReceiveResponse(BSResponse response)
        {
            if (m_MainThreadDispatcher.CheckAccess())
            {
                ReceiveResponse_internal(response);
            }
            else
            {
                m_MainThreadDispatcher.BeginInvoke(DispatcherPriority.Send,
                                                        new ClientReceiver.ReceiveResponseDelegate(ReceiveResponse_internal),
                                                        response);
            }
        }


        /// <summary>
        /// Error, stop, pause and init error are cleared and set again only from this response. The
        /// path flag and version change only when the response carries a non-empty value, so a
        /// response without them keeps the earlier ones.
        /// </summary>
        private void ReceiveServerResponse_internal(BSServerResponse response)
        {
            if (response.JobFileServerPath != null && response.JobFileServerPath.Length > 0)
            {
                m_bHasPath = true;
            }
            if (response.QuadatoServerVersion != null && response.QuadatoServerVersion.Length > 0)
            {
                m_strServerVersion = response.QuadatoServerVersion;
                m_bVersionMatches = BSConcreteClient.getInstance().CalcVersionMatches(m_strServerVersion);
            }
            m_bServerPaused = false;


            m_bBatchServerError = false;
            m_bBatchServerStop = false;
            // Clearing this means a client init error is only shown until the first server
            // response arrives.
            m_InitError = string.Empty;
            m_bBatchServerStopMessage = string.Empty;
            m_strBatchServerErrorMessage = string.Empty;
            bool bNewBatchServerStop = false;
            string bNewBatchServerStopMessage = "";
            // Any state not listed leaves pause, stop and error all cleared.
            switch (response.BatchServerState)
            {
                case BSBatchServerState.Paused:
                case BSBatchServerState.Pausing:
                    m_bServerPaused = true;
                    break;

                case BSBatchServerState.ProjectChanged:
                case BSBatchServerState.Shuttingdown:
                    bNewBatchServerStop = true;
                    bNewBatchServerStopMessage = response.BatchServerMessage;
                    break;

                case BSBatchServerState.Error:
                    m_bBatchServerError = true;
                    m_strBatchServerErrorMessage = response.BatchServerMessage;
                    break;
            }

            // Both fields were just cleared, so this takes effect exactly for the project-changed
            // and shutting-down states; the stop flag is then set and the stop message is the
            // server's message.
            if ((bNewBatchServerStop != m_bBatchServerStop) || (bNewBatchServerStopMessage != m_bBatchServerStopMessage))
            {
                m_bBatchServerStop = bNewBatchServerStop;
                m_bBatchServerStopMessage = response.BatchServerMessage;
            }

            if (response.BatchServerState == BSBatchServerState.Error)
            {
                BaseException bse = new BaseException(response.BatchServerMessage, MessageLevel.Message0002);
                bse.FixMessage();
            }
            else if (response.ServerState == BSServerState.ProcessingQuadato)
            {
                BaseException bse = new BaseException(response.ServerMessage, MessageLevel.Message0002);
                bse.FixMessage();
            }

            // Both texts are recalculated; BatchServerMessage replaces the status text only when
            // no problem is ranked.
            calcStatusTexts(true, true, response.BatchServerMessage, response.ServerMessage);
        }

        /// <summary>
        /// None is ignored, and Back removes the entry without any popup. Every other state first
        /// goes through the done-job handling and is then either deleted on the server by
        /// auto-remove or added to or updated in the list.
        /// </summary>
        private void ReceiveResponse_internal(BSResponse response)
        {
            if (response.State == BSJobState.None)
            {
                return;
            }

            if (response.State == BSJobState.Back)
            {
                m_DialogData.Remove(response);
                return;
            }

            BSJobAccess acc = new BSJobAccess(response);

            HandleDoneJobs(response, acc);

            if (AutoRemoveProcessed(response, acc))
            {
                return;
            }

            m_DialogData.AddOrChange(response);
        }

        /// <summary>
        /// Applies only when enabled, the job is processed, its owner has read it, and the owner is
        /// the current user. A Delete command is then sent and the entry is not added to the list.
        /// Failed or canceled jobs are never auto-removed here.
        /// </summary>
        private bool AutoRemoveProcessed(BSResponse response, BSJobAccess acc)
        {
            if (!m_bAutoRemoveProcessed)
            {
                return false;
            }
            if (response.State != BSJobState.Processed)
            {
                return false;
            }
            if (!response.ReadByOwner)
            {
                return false;
            }
            if (m_currentUser != acc.UserDisplayName)
            {
                return false;
            }   

            string strId = response.ID;
            BSCommand cmd = new BSCommand(BSCommandType.Delete, strId);
            BSClient.Instance.SendCommand(cmd);

            return true;
        }

        bool m_bVersionMatches; // server has the same version as this client
        bool m_bServerPaused;
        bool m_bRegistered;
        bool m_bBatchServerStop;        // server project changed or server intentionally shutting down
        bool m_bBatchServerError;       // csClient knows a server error
        static ClientReceiver m_Instance = null;            
        Dispatcher m_MainThreadDispatcher;
        string m_currentUser;
        bool m_bUserCanChangeAllJobs; // administrator

        /// <summary>
        /// bDone means a finished job (processed, failed or canceled) of the current user that its
        /// owner has not read yet. bShow is the popup decision: with ShowPopup it equals bDone,
        /// with ShowAllPopups it is any finished job of any user. In both cases any quiet mode
        /// suppresses it. Example: another user's failed job with only ShowPopup set gives bDone
        /// and bShow false, so nothing happens; with ShowAllPopups it is shown and removed, but no
        /// notification is sent.
        /// </summary>
        private void HandleDoneJobs(BSResponse response, BSJobAccess acc)
        {
            bool bDone = false;
            if (response.State == BSJobState.Processed || response.State == BSJobState.Failed || response.State == BSJobState.Canceled)
            {
                bDone = true;
            }

            if (bDone && m_currentUser != acc.UserDisplayName)
            {
                bDone = false;
            }
            if (bDone && response.ReadByOwner)
            {
                bDone = false;
            }

            bool bShowPopup = false;
            bool bShow = false;
            if (m_bShowPopup || m_bShowPopupsAlways)
            {
                bShowPopup = true;
                bShow = bDone;
                if (m_bShowPopupsAlways)
                {
                    bShow = (response.State == BSJobState.Processed) ||
                            (response.State == BSJobState.Failed) ||
                            (response.State == BSJobState.Canceled);
                }
                if ((bShow) && (new EplApplication().QuietMode != EplApplication.QuietModes.None))
                {
                    bShow = false;
                }
            }

            // Neither a popup nor an unread finished job of this user, so there is nothing to do.
            if (!bShow && !bDone)
            {
                return;
            }

            // Only finished states reach this point, so the last branch is the processed case.
            string strMessage = "";
            if (response.State == BSJobState.Canceled)
            {
                strMessage = string.Format(Properties.Resources.JobCanceled, acc.Name);
            }
            else if (response.State == BSJobState.Failed)
            {
                strMessage = string.Format(Properties.Resources.JobFailed, acc.Name, response.ResponseMessage);
            }
            else
            {
                strMessage = string.Format(Properties.Resources.JobReady, acc.Name);
            }

            bool bRemove = false;
            if (bShow)
            {
                // One popup collects several jobs. A new window opens when there is none or the
                // last one has closed. Otherwise a job ID it does not hold yet restarts the
                // fade-out, appends the message and raises the job count in the title. A job
                // already in the popup is neither added again nor removed.
                if ((m_popupWindow == null) || (!m_popupWindow.Valid))
                {
                    m_popupWindow = new PopupWindow(null);
                    m_popupWindow.AddID(response.ID);
                    m_popupWindow.ContentText = strMessage;
                    m_popupWindow.ShowActivated = false;
                    m_popupWindow.Show();
                    bRemove = true;
                }
                else if (!m_popupWindow.ContainsId(response.ID))
                {
                    m_popupWindow.RestartWaiting();
                    m_popupWindow.AddID(response.ID);
                    m_popupWindow.AddContent(strMessage);
                    m_popupWindow.RaiseJobNo();
                    bRemove = true;
                }
            }

            // Remove is sent for each job newly put into a popup, and for done jobs when both
            // popup settings are off. A done job whose popup was suppressed by quiet mode is not
            // removed.
            bool bDelete = bRemove;
            if (bDone&&(!bShowPopup))
            {
                bDelete = true; // remove if not shown as popup
            }

            if (bDelete)
            {
                string strId = response.ID;
                BSCommand cmd = new BSCommand(BSCommandType.Remove, strId);
                BSClient.Instance.SendCommand(cmd);
            }

            // provide notification to customer
            if (bDone)
            {
                // Sends an event named after the job ID whose text is the ID, the state's integer
                // value and the response message joined by semicolons. A BaseException from
                // sending is reported and does not stop the message below.
                try
                {
                    EventParameterString oEventParameter = new EventParameterString();
                    oEventParameter.String = response.ID + ";" + ((int)response.State).ToString() + ";" + response.ResponseMessage;
                    new EventManager().Send("onJobEnd.String." + response.ID, oEventParameter);
                }
                catch (BaseException oException)
                {
                    // this block is being executed if an exception has been thrown
                    oException.FixMessage();
                }

                // display a message when QuietMode = true (see EplApplication.QuietMode) 
                if (response.State == BSJobState.Failed)
                {
                    // Failed jobs are reported at the same level as server errors, and other
                    // finished jobs at the lower level.
                    BaseException bse = new BaseException(strMessage, MessageLevel.Message0002);
                    bse.FixMessage();
                }
                else
                {
                    BaseException bse = new BaseException(strMessage, MessageLevel.Message00);
                    bse.FixMessage();
                }
            }
        }

        private bool m_bInitDone;

        /// <summary>
        /// Initialised in InitDialogSettings, which also decides whether the percentage is visible.
        /// </summary>
        private MUMReceiver m_Progress;
        private bool m_bShowPopupsAlways;
        private bool m_bAutoRemoveProcessed;
        /// <summary>
        /// The current collecting popup; it is replaced once it is no longer Valid.
        /// </summary>
        private PopupWindow m_popupWindow;
        bool m_bHasPath;
        bool m_bActive;
    }
}
