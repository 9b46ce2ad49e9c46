/*
 * Runs WCF services inside the system service. OnStart always hosts the monitor, and hosts the
 * script synchroniser only when the HostScriptSynchronizer app setting reads true. OnStart builds
 * each service object, wraps it in a ServiceHost and opens it. OnStop later stops each object and
 * closes its host. Static fields carry the objects, hosts and started flags from OnStart to
 * OnStop, and every step reports its outcome to the event log instead of throwing.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceProcess;

namespace MultiuserMonitorServerHost
{
    public partial class EplanMultiuserMonitorWindowsService : ServiceBase
    {
        // Host for Multiuser Monitor service
        private static Quadato.MiveVio.MultiuserMonitorService.WCFMultiUserMonitorService m_MUMServiceInstance = null;
        private static ServiceHost m_MUMServiceHost = null;
        /// <summary>
        /// Guards the whole shutdown block for this service in OnStop.
        /// </summary>
        private static bool m_bMUMServerStarted = false;

        // Host for ScriptSynchronizer service
        private static Quadato.MiveVio.ScriptSynchronizer.ScriptSynchronizerService m_ScriptSynchronizerServiceInstance = null;
        private static ServiceHost m_ScriptSynchronizerServiceHost = null;
        private static bool m_bScriptSynchronizerServerStarted = false;

        public EplanMultiuserMonitorWindowsService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each service starts in its own try block, so a failure hosting the monitor still lets
        /// the synchroniser start. Exceptions are logged and not rethrown, so the service reports
        /// as started even when no host opened.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // Start Multiuser Monitor service
            try
            {
                EventLog.WriteEntry("EplanMultiuserMonitor",
                                    "Starting EplanMultiuserMonitor Service...",
                                    EventLogEntryType.Information);

                // Create ServiceHost
                m_MUMServiceInstance = new Quadato.MiveVio.MultiuserMonitorService.WCFMultiUserMonitorService();
                // Passing the object itself makes the host serve every call with this one
                // instance, which OnStop later tells to stop. No endpoints are added in code, so
                // Open takes them from the service model section of the app configuration.
                m_MUMServiceHost = new ServiceHost(m_MUMServiceInstance);

                // Start ServiceHost
                m_MUMServiceHost.Open();
                // Set only after Open returns; if construction or Open throws, the flag stays
                // false and OnStop leaves this service alone.
                m_bMUMServerStarted = true;

                // Create Service Log
                EventLog.WriteEntry("EplanMultiuserMonitor",
                                    "EplanMultiuserMonitor Service successfully started.",
                                    EventLogEntryType.SuccessAudit);
            }
            catch (Exception Ex)
            {
                EventLog.WriteEntry("EplanMultiuserMonitor",
                                    "Exception raised while hosting EplanMultiuserMonitor Service: " + Ex.Message,
                                    EventLogEntryType.Error);
            }

            // Start ScriptSynchronizer service if configured
            try
            {
                // Convert.ToBoolean gives false for a missing setting and accepts true or false in
                // any letter case. It throws FormatException for text such as 1 or yes, which the
                // catch below logs, and the synchroniser is then not hosted.
                bool bHostScriptSynchronizer = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["HostScriptSynchronizer"]);
                if (bHostScriptSynchronizer)
                {
                    EventLog.WriteEntry("ScriptSynchronizer",
                                        "Starting ScriptSynchronizer Service...",
                                        EventLogEntryType.Information);

                    // Create ServiceHost
                    m_ScriptSynchronizerServiceInstance = new Quadato.MiveVio.ScriptSynchronizer.ScriptSynchronizerService();
                    // Hosted like the monitor: one shared instance, with endpoints from
                    // configuration.
                    m_ScriptSynchronizerServiceHost = new ServiceHost(m_ScriptSynchronizerServiceInstance);

                    // Start ServiceHost
                    m_ScriptSynchronizerServiceHost.Open();
                    m_bScriptSynchronizerServerStarted = true;

                    // Create Service Log
                    EventLog.WriteEntry("ScriptSynchronizer",
                                        "ScriptSynchronizer Service successfully started.",
                                        EventLogEntryType.SuccessAudit);
                }
            }
            catch (Exception Ex)
            {
                EventLog.WriteEntry("ScriptSynchronizer",
                                    "Exception raised while hosting ScriptSynchronizer Service: " + Ex.Message,
                                    EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Shuts down only what OnStart marked as started. For each service the object is stopped
        /// before its host is closed. Each step has its own try block, so a failure in one still
        /// lets the next run.
        /// </summary>
        protected override void OnStop()
        {
            // Stop Multiuser Monitor service
            if (m_bMUMServerStarted)
            {
                EventLog.WriteEntry("EplanMultiuserMonitor",
                                    "Shutting down EplanMultiuserMonitor Service...",
                                    EventLogEntryType.Information);

                try
                {
                    // A failure in stopServer is logged, and closing the host still goes ahead.
                    if (m_MUMServiceInstance != null)
                        m_MUMServiceInstance.stopServer();
                }
                catch (Exception Ex)
                {
                    EventLog.WriteEntry("EplanMultiuserMonitor",
                                        "Exception raised while Stopping EplanMultiuserMonitor Service: " + Ex.Message,
                                        EventLogEntryType.Error);
                }

                try
                {
                    // TimeSpan(0, 0, 0, 0, 500) is days, hours, minutes, seconds and milliseconds,
                    // so Close waits at most half a second. An overrun raises TimeoutException,
                    // and a faulted host also makes Close throw; both land in the catch.
                    if (m_MUMServiceHost != null && m_MUMServiceHost.State != CommunicationState.Closed)
                        m_MUMServiceHost.Close(new TimeSpan(0, 0, 0, 0, 500));

                    // Reached only when Close did not throw, so after a failed close the field
                    // keeps the old host.
                    m_MUMServiceHost = null;
                }
                catch (Exception Ex)
                {
                    EventLog.WriteEntry("EplanMultiuserMonitor",
                                        "Exception raised while closing EplanMultiuserMonitor Service Host: " + Ex.Message,
                                        EventLogEntryType.Error);
                }

                // Cleared whatever happened above, so a second stop request does nothing for this
                // service.
                m_bMUMServerStarted = false;

                // Create Service Log
                EventLog.WriteEntry("EplanMultiuserMonitor",
                                    "EplanMultiuserMonitor Service stopped.",
                                    EventLogEntryType.Information);
            }

            // Stop ScriptSynchronizer service
            if (m_bScriptSynchronizerServerStarted)
            {
                EventLog.WriteEntry("ScriptSynchronizer",
                                    "Shutting down ScriptSynchronizer Service...",
                                    EventLogEntryType.Information);

                try
                {
                    if (m_ScriptSynchronizerServiceInstance != null)
                        m_ScriptSynchronizerServiceInstance.StopServer();
                }
                catch (Exception Ex)
                {
                    EventLog.WriteEntry("ScriptSynchronizer",
                                        "Exception raised while Stopping ScriptSynchronizer Service: " + Ex.Message,
                                        EventLogEntryType.Error);
                }

                try
                {
                    // Same half-second limit; a timeout or faulted host is logged by the catch
                    // below.
                    if (m_ScriptSynchronizerServiceHost != null && m_ScriptSynchronizerServiceHost.State != CommunicationState.Closed)
                        m_ScriptSynchronizerServiceHost.Close(new TimeSpan(0, 0, 0, 0, 500));

                    m_ScriptSynchronizerServiceHost = null;
                }
                catch (Exception Ex)
                {
                    EventLog.WriteEntry("ScriptSynchronizer",
                                        "Exception raised while closing ScriptSynchronizer Service Host: " + Ex.Message,
                                        EventLogEntryType.Error);
                }

                // Cleared even if stopping or closing failed.
                m_bScriptSynchronizerServerStarted = false;

                // Create Service Log
                EventLog.WriteEntry("ScriptSynchronizer",
                                    "ScriptSynchronizer Service stopped.",
                                    EventLogEntryType.Information);
            }
        }
    }
}
