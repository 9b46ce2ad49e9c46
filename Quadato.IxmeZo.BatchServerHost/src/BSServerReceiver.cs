/*
 * Accepts at most one job at a time from the batch server, runs it on a thread-pool task and
 * reports Executing, then Processed, Failed or Canceled, back through BSServer.Instance. One
 * shared instance keeps the running job, a cancel flag and a shutdown flag, all guarded by one
 * lock. ReceiveJob refuses work while a job runs, and after ServerShutdown until ServerStarted.
 * Cancelling only changes the final state that is reported; the job's action still runs to its
 * end.
 */
using System;
using System.Threading.Tasks;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.BatchServer;
using Quadato.BatchServer.Server;

namespace Quadato.IxmeZo.BatchServerHost
{
    /// <summary>
    /// Takes the jobs the dispatcher sends to this host: runs the host action the job's Name gives
    /// (a command line "Action /name:value ...", the job's parameters added to its context)
    /// and reports the job's state back through the batch service.
    /// </summary>
    public class BSServerReceiver : IServerReceiver
    {
        /// <summary>
        /// The single instance that getInstance returns, so every caller shares the same
        /// running-job and flag state.
        /// </summary>
        private static readonly BSServerReceiver m_Instance = new BSServerReceiver();
        /// <summary>
        /// Guards the three fields below; each read and write of them happens inside this lock.
        /// </summary>
        private readonly object m_Sync = new object();
        /// <summary>
        /// Non-null while a job runs; this makes ReceiveJob refuse new jobs and GetStatus report
        /// ExecutingJob.
        /// </summary>
        private BSJob m_RunningJob = null;
        /// <summary>
        /// Set by CancelJob; RunJob reads it only after the action has returned, and then reports
        /// the job as Canceled.
        /// </summary>
        private bool m_bCancelled = false;
        private bool m_bShutdown = false;

        public static BSServerReceiver getInstance()
        {
            return m_Instance;
        }

        public string JobFileServerPath { get; private set; }

        public bool ReceiveJob(BSJob job)
        {
            lock (m_Sync)
            {
                // Returns false so the caller knows the job was not taken; the job is claimed
                // under the same lock, so two callers can't both start one.
                if (m_bShutdown || m_RunningJob != null)
                    return false;
                m_RunningJob = job;
                m_bCancelled = false;
            }
            // ReceiveJob returns at once without waiting; RunJob catches the action's exceptions
            // itself and turns them into a Failed response.
            Task.Run(() => RunJob(job));
            return true;
        }

        private void RunJob(BSJob job)
        {
            // Executing is reported before the action starts; the final state goes out later in a
            // separate response object.
            BSServer.Instance.SendResponse(new BSResponse(job) { State = BSJobState.Executing });
            BSResponse result = new BSResponse(job);
            try
            {
                ActionCallingContext ctx = new ActionCallingContext();
                foreach (ParamValuePair pair in job.Parameters)
                    ctx.AddParameter(pair.Parameter, pair.Value);
                // Parse and Execute share the same ctx, so the job parameters copied above reach
                // the action.
                string action = CommandLineInterpreter.Parse(new BSJobAccess(job).Name, ctx);
                bool bOk = new CommandLineInterpreter().Execute(action, ctx);
                result.State = bOk ? BSJobState.Processed : BSJobState.Failed;
                // On false the message names the action that failed; on success it is empty.
                result.ResponseMessage = bOk ? "" : action + " returned false";
            }
            catch (Exception e)
            {
                result.State = BSJobState.Failed;
                result.ResponseMessage = e.Message;
            }
            // The running job is cleared before the final response is sent, so a new job can be
            // accepted before that response goes out.
            lock (m_Sync)
            {
                if (m_bCancelled)
                    result.State = BSJobState.Canceled;
                m_RunningJob = null;
            }
            BSServer.Instance.SendResponse(result);
        }

        public BSServerState GetStatus()
        {
            lock (m_Sync)
                return m_RunningJob != null ? BSServerState.ExecutingJob : BSServerState.Ready;
        }

        public string GetVersion()
        {
            return typeof(BSServerReceiver).Assembly.GetName().Version.ToString();
        }

        public void CancelJob()
        {
            // With no running job the flag stays false, so a cancel can't carry over to the next
            // job; ReceiveJob also resets it.
            lock (m_Sync)
                m_bCancelled = m_RunningJob != null;
        }

        public void ServerShutdown()
        {
            // Only blocks new jobs; a job already running still finishes and reports its result.
            lock (m_Sync)
                m_bShutdown = true;
        }

        public void ServerStarted()
        {
            lock (m_Sync)
                m_bShutdown = false;
        }

        public void ReceiveJobFileServerPath(string strJobFileServerPath)
        {
            JobFileServerPath = strJobFileServerPath;
        }
    }
}
