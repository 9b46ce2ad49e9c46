/*
 * Connects to one batch server through three MSMQ public queues for jobs, commands and responses,
 * using one instance created up front. Init finds the server's queues, sets XML formatters, and
 * checks that the server's major version matches this assembly by peeking a server-state message
 * with a fixed correlation id. It then starts an asynchronous peek loop on the response queue that
 * passes each response to the registered IClientReceiver objects. Sends need a successful Init
 * first. When Init or the peek loop fails, the client tears down, receivers are told the state,
 * and one background task retries Init every five seconds.
 */
using System;
using System.Collections.Generic;
using System.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;

namespace Quadato.BatchServer.Client
{
    /// <summary>
    /// QUADATO BatchServer client class which sends jobs and commands to the QUADATO Batch Server and receives its responses.
    /// </summary>
    public class BSClient
    {
        #region Members
        /// <summary>
        /// Set only after every queue is found and the version check passes. It is read without the
        /// lock by the send methods and the peek callback, so it is volatile to keep those reads
        /// current across threads.
        /// </summary>
        volatile bool m_bInit = false;
        MessageQueue m_JobQueue = null;
        MessageQueue m_CommandQueue = null;
        MessageQueue m_ResponseQueue = null;
        /// <summary>
        /// Peek cursor over the response queue; the callback moves it forward with PeekAction.Next,
        /// so messages are peeked in order and never removed from the queue.
        /// </summary>
        Cursor m_ResponseQueueCursor = null;
        AsyncCallback m_pProcessResponseCallBack = null;
        /// <summary>
        /// Thirty days: how long one asynchronous peek waits for a message before it ends with an
        /// error that the callback handles.
        /// </summary>
        readonly System.TimeSpan m_QueueReceiveTimeOut = new TimeSpan(30, 0, 0, 0);
        /// <summary>
        /// Five minutes: the longest any method waits for a lock. If the wait runs out, the method
        /// silently does nothing, or throws in the send methods.
        /// </summary>
        readonly System.TimeSpan m_dMaxTimeToAcquireLock = new System.TimeSpan(0, 5, 0);
        readonly List<IClientReceiver> m_ClientReceiverList = new List<IClientReceiver>();
        readonly System.Collections.Generic.Dictionary<string, QueueInfo> m_QuadatoPublicQueues = new System.Collections.Generic.Dictionary<string, QueueInfo>();
        string m_machineName = "";
        string m_QuadatoBatchServerQueueName = "";
        /// <summary>
        /// Last known server state. The peek callback replaces it with each BSServerResponse it
        /// reads, and Init and Reinit overwrite its fields to report running or not-responding
        /// states to receivers.
        /// </summary>
        BSServerResponse m_pServerResponse = new BSServerResponse();
        /// <summary>
        /// Flag set to 1 while the reconnect task exists. It is an int because it is switched with
        /// Interlocked, which keeps a second reconnect task from starting.
        /// </summary>
        int m_TaskCheckConnectionToBatchServerQueueStarted = 0;
        private class QueueInfo
        {
            public QueueInfo(string name, MessageQueue messageQueue)
            {
                this.Name = name;
                this.MsgQueue = messageQueue;
            }

            public string Name { get; set; }
            public MessageQueue MsgQueue { get; set; }
        }
        #endregion
        
        #region Static members
        /// <summary>
        /// Created by the static initializer; with the private constructor, it is the only
        /// instance.
        /// </summary>
        static readonly BSClient m_Instance = new BSClient();
        static object m_SyncBSClient = new object();
        /// <summary>
        /// Shared by SendJob and SendCommand, so job and command sends never overlap. It is
        /// separate from m_SyncBSClient, so sends do not wait for Init, Deinit or receiver
        /// dispatch.
        /// </summary>
        static object m_SyncSendOperation = new object();
        /// <summary>
        /// Fixed correlation id of the server-state message on the response queue. Init's version
        /// check and GetServerResponse both peek by it.
        /// </summary>
        static string m_ServerStateCorrelationId = "3CB49118-CFF4-424D-8248-E9A51FCFEBA9\\1";
        #endregion

        /// <summary>
        /// Instance function
        /// </summary>
        public static BSClient Instance
        {
            get 
            {
                return m_Instance;
            }
        }

        private BSClient()
        {
        }

        /// <summary>
        /// Sends a new job to the QUADATO Batch Server
        /// </summary>
        public void SendJob(BSJob job)
        {
            if (!this.m_bInit)
            {
                // Checked before the queue, so an uninitialised client always throws rather than
                // silently skipping the send.
                throw new BSClientException("Client not initialized. Please call Init first.");
            }

            // When the queue is null the method returns without sending or throwing.
            if (m_JobQueue != null)
            {
                if (Monitor.TryEnter(m_SyncSendOperation, m_dMaxTimeToAcquireLock))
                {
                    try
                    {
                        // Automatic transaction type enlists the send in this scope's transaction.
                        // Complete commits it when the scope is disposed. If Send throws, Complete
                        // is skipped and the send is rolled back.
                        using (System.Transactions.TransactionScope ts = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required))
                        {
                            m_JobQueue.Send(job, MessageQueueTransactionType.Automatic);
                            ts.Complete();
                        }
                    }
                    finally
                    {
                        Monitor.Exit(m_SyncSendOperation);
                    }

                    return;
                }
                // Reached only when the send lock was not free within five minutes.
                throw new BSClientException("Jobs could not be sent at the moment. Please try later.");
            }
        }

        public bool CanSendCommand()
        {
            // Reports only the initialised flag; it does not check that the command queue can be
            // reached.
            return this.m_bInit;
        }

        /// <summary>
        /// Sends a new command to the QUADATO Batch Server
        /// </summary>
        public void SendCommand(BSCommand command)
        {
            if (!this.m_bInit)
            {
                throw new BSClientException("Client not initialized. Please call Init first.");
            }

            if (m_CommandQueue != null)
            {
                if (Monitor.TryEnter(m_SyncSendOperation, m_dMaxTimeToAcquireLock))
                {
                    try
                    {
                        using (System.Transactions.TransactionScope ts = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required))
                        {
                            m_CommandQueue.Send(command, MessageQueueTransactionType.Automatic);
                            ts.Complete();
                        }
                    }
                    finally
                    {
                        Monitor.Exit(m_SyncSendOperation);
                    }

                    return;
                }
                // Reached only when the send lock was not free within five minutes.
                throw new BSClientException("Jobs could not be sent at the moment. Please try later.");
            }
        }

        /// <summary>
        /// Gets a list of all QUADATO Batch Servers public queues
        /// </summary>
        public void GetKnownQuadatoBatchServers(ref Dictionary<string, List<string>> QuadatoBatchServersDic)
        {
            try
            {
                // The caller's dictionary is emptied first. If discovery throws, the catch below
                // leaves it empty or partly filled.
                QuadatoBatchServersDic.Clear();
                foreach (KeyValuePair<string, System.Collections.Generic.Dictionary<string, List<MessageQueue>>> it in GetKnownQuadatoPublicBatchServers())
                {
                    // Keys are machine names and values are the server queue names on that
                    // machine. Each server name appears once, even though it groups several
                    // queues.
                    QuadatoBatchServersDic.Add(it.Key, new List<string>());
                    foreach (KeyValuePair<string, List<MessageQueue>> item in it.Value)
                    {
                        QuadatoBatchServersDic[it.Key].Add(item.Key);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Gets a list of all QUADATO Batch Servers for specific machine
        /// </summary>
        public void GetQuadatoBatchServersByMachine(ref List<string> QuadatoBatchServersList, string machineName)
        {
            // Not wrapped in a catch, so errors from listing public queues reach the caller. The
            // machine lookup uses the dictionary's default, case-sensitive comparer.
            QuadatoBatchServersList.Clear();
            Dictionary<string, System.Collections.Generic.Dictionary<string, List<MessageQueue>>> QuadatoBatchServersDic = GetKnownQuadatoPublicBatchServers();
            if (QuadatoBatchServersDic.ContainsKey(machineName))
            {
                foreach (KeyValuePair<string, List<MessageQueue>> item in QuadatoBatchServersDic[machineName])
                {
                    QuadatoBatchServersList.Add(item.Key);
                }
            }
        }

        private class QuadatoBatchServerClientException : Exception
        {
            public QuadatoBatchServerClientException(string strMsg) : base(strMsg) { }
        }

        /// <summary>
        /// Initializes the client. Client should connect to a remote QUADATO Batch Server.
        /// </summary>
        public bool Init(string machineName, string QuadatoBatchServerQueueName)
        {
            // Fast path without the lock: the same machine and queue name, compared
            // case-insensitively, on an initialised client return at once. For example,
            // Init("SRV","Jobs") after Init("srv","jobs") does nothing.
            if (m_bInit 
                && (String.Compare(m_machineName, machineName, true) == 0)
                && (String.Compare(m_QuadatoBatchServerQueueName, QuadatoBatchServerQueueName, true) == 0)
               )
            {
                return true;
            }
            
            if (String.IsNullOrEmpty(machineName) || String.IsNullOrEmpty(QuadatoBatchServerQueueName))
            {
                throw new BSClientException("Machine name or Quadato Batch Server Queue name is invalid!");
            }
            // If the lock is not free within five minutes, the whole body is skipped and the
            // current flag is returned without throwing.
            if (Monitor.TryEnter(m_SyncBSClient, this.m_dMaxTimeToAcquireLock))
            {
                string reinitException = null;
                try
                {
                    // Checked again under the lock, because another thread may have finished the
                    // same Init while this one waited.
                    if (m_bInit 
                        && (String.Compare(m_machineName, machineName, true) == 0)
                        && (String.Compare(m_QuadatoBatchServerQueueName, QuadatoBatchServerQueueName, true) == 0)
                       )
                    {
                        return true;
                    }

                    // Monitor is reentrant, so Deinit can take m_SyncBSClient again while this
                    // thread holds it.
                    Deinit();

                    m_machineName = machineName;
                    m_QuadatoBatchServerQueueName = QuadatoBatchServerQueueName;
                    // Public queues are listed again on every Init. Other threads may have changed
                    // them since the last call.
                    Dictionary<string, System.Collections.Generic.Dictionary<string, List<MessageQueue>>> QuadatoBatchServers = GetKnownQuadatoPublicBatchServers();
                    if(
                        QuadatoBatchServers.ContainsKey(machineName) &&
                        QuadatoBatchServers[machineName].ContainsKey(QuadatoBatchServerQueueName)
                      )
                    {
                        // Each queue is sorted by the type BSCommon reports. Other types are
                        // ignored, and if two queues share a type the last one listed wins.
                        foreach (MessageQueue q in QuadatoBatchServers[machineName][QuadatoBatchServerQueueName])
                        {
                            switch(Common.BSCommon.GetQueueType(q))
                            {
                                case Quadato.BatchServer.Common.BSCommon.QueueType.Job:
                                    m_JobQueue = q;
                                break;
                                case Quadato.BatchServer.Common.BSCommon.QueueType.Response:
                                    m_ResponseQueue = q;
                                break;
                                case Quadato.BatchServer.Common.BSCommon.QueueType.Command:
                                    m_CommandQueue = q;
                                break;
                            }
                        }
                    }

                    // Check for the queues
                    if(m_JobQueue == null)
                    {
                        throw new BSClientException("Job queue not found or invalid! ");
                    }

                    if (m_CommandQueue == null)
                    {
                        throw new BSClientException("Command queue not found or invalid!");
                    }


                    if (m_ResponseQueue == null)
                    {
                        throw new BSClientException("Response queue not found or invalid!");
                    }


                    // Set the formatter of all queues
                    m_JobQueue.Formatter = new XmlMessageFormatter(new Type[] { typeof(BSJob) });
                    // The response queue must deserialise both job responses and server-state
                    // messages, so its formatter lists both target types.
                    m_ResponseQueue.Formatter = new XmlMessageFormatter(new Type[] { typeof(BSResponse), typeof(BSServerResponse) });
                    m_CommandQueue.Formatter = new XmlMessageFormatter(new Type[] { typeof(BSCommand) });


                    // Enable connection cache in order to get more performance
                    MessageQueue.EnableConnectionCache = true;



                    // Check for the version of QUADATO Batch Server
                    {

                        string errMsg = "";
                        bool gotServerResponse = false;
                        bool isCompatibleVersion = false;
                        // The correlation id must be in the read filter, or the peek below cannot
                        // match on it.
                        m_ResponseQueue.MessageReadPropertyFilter.CorrelationId = true;
                        // If no message carries this id, the peek throws. The catch below turns
                        // that into the exception rethrown after the lock is released.
                        Message msg = m_ResponseQueue.PeekByCorrelationId(m_ServerStateCorrelationId);
                        if (msg != null
                            && msg.Body != null
                            && msg.Body.GetType() == typeof(BSServerResponse))
                        {
                            BSServerResponse serverResponse = msg.Body as BSServerResponse;
                            if (serverResponse != null)
                            {
                                gotServerResponse = true;
                                // Start with a good response.
                                isCompatibleVersion = true;
                                // But now really analyze the version.
                                if (Assembly.GetExecutingAssembly().GetName().Version.Major != serverResponse.BatchServerVersion.Major)
                                {
                                    errMsg = "Current QUADATO Client Version is not compatible with the used QUADATO Batch Server.";
                                    isCompatibleVersion = false;
                                }
                            }
                        }

                       
                        if (gotServerResponse)
                        {
                            if (!isCompatibleVersion)
                            {
                                throw new BSClientException(errMsg);
                            }
                        }
                        else
                        {
                            // No server-state message of the expected type was found, so
                            // compatibility is unknown and Init fails.
                            throw new BSClientException("The Batch Server version could not be determined! The Batch server should be started at least one time in order to get the Quadato Server Version. ");
                        }
                    }   // end Check for the version of QUADATO Batch Server

                    // Register for response notifications .
                    m_pProcessResponseCallBack = new AsyncCallback(OnPeekResponse);
                    // A new cursor with PeekAction.Current makes the first peek start at the
                    // oldest message, so responses already queued are delivered to receivers.
                    m_ResponseQueueCursor = m_ResponseQueue.CreateCursor();
                    // Set before BeginPeek because the callback returns at once while the flag is
                    // false. The callback then waits for this lock until Init releases it.
                    m_bInit = true;
                    m_ResponseQueue.BeginPeek(m_QueueReceiveTimeOut, m_ResponseQueueCursor, PeekAction.Current, null, m_pProcessResponseCallBack);
                }
                catch (System.Exception ex)
                {
                    // Only the message is kept. The exception is rethrown after the lock is
                    // released, so the reconnect task and receiver notification run first.
                    reinitException = ex.Message;
                }
                finally
                {
                    Monitor.Exit(m_SyncBSClient);
                }
                                

                // When Init itself runs inside the reconnect task, this call returns null because
                // the task's flag is still 1, so only one retry loop exists.
                if (!m_bInit)
                {
                    // We got something wrong. Probable the Batch Server is not running or the queue is not accessible. Do start checkConnectionToBatchServerQueue in a another background thead.
                    checkConnectionToBatchServerQueue();
                }
                else
                {
                    // The fixed state object is reused. Only its two batch-server fields are
                    // changed, and the server fields keep their last values.
                    m_pServerResponse.BatchServerMessage = "QUADATO Batch Server Message Queuing is active!";
                    m_pServerResponse.BatchServerState = BSBatchServerState.Running;
                    SendServerResponseToAllReceivers();
                }

                // The failure is reported after the reconnect task has started, so the caller gets
                // the error while retries go on in the background.
                if (!String.IsNullOrEmpty(reinitException))
                {
                    throw new BSClientException(reinitException);
                }
            }

            return m_bInit; 
        }
        
        
        /// <summary>
        /// Deinitialize the entire system
        /// </summary>
        public void Deinit()
        {
            if (Monitor.TryEnter(m_SyncBSClient, m_dMaxTimeToAcquireLock))
            {
                try
                {
                    // Cleared first, so a peek callback that fires while the queues close returns
                    // early.
                    this.m_bInit = false;

                    // Cached connections would keep handles to the queues being closed. Init turns
                    // caching on again.
                    MessageQueue.ClearConnectionCache();
                    MessageQueue.EnableConnectionCache = false;
                    if (m_ResponseQueue != null)
                    {
                        try
                        {
                            m_ResponseQueue.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (m_JobQueue != null)
                    {
                        try
                        {
                            m_JobQueue.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (m_CommandQueue != null)
                    {
                        try
                        {
                            m_CommandQueue.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }


                    // The cursor belongs to the response queue and is closed after it. Setting it
                    // to null makes the next Init create a new one.
                    if (m_ResponseQueueCursor != null)
                    {
                        m_ResponseQueueCursor.Close();
                        m_ResponseQueueCursor = null;
                    }
                    // Null queues make the send methods return without sending and the Get methods
                    // return empty arrays.
                    m_ResponseQueue = m_JobQueue = m_CommandQueue = null;
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(m_SyncBSClient);
                }
            }
        }

        /// <summary>
        /// Called from the peek callback after the lock is released. A first Init attempt is made
        /// directly; if it throws, receivers are told the server is not responding, and the method
        /// blocks until the reconnect task ends.
        /// </summary>
        void Reinit()
        {
            try
            {
                Deinit();
                // Init may itself throw after starting the reconnect task. Then the call below
                // returns null, the flag being already set, and no waiting happens.
                Init(m_machineName, m_QuadatoBatchServerQueueName);
            }
            catch(Exception reinitEx)
            {
                try
                {
                    Deinit();
                    m_pServerResponse.BatchServerMessage = "QUADATO Batch Server Message Queuing not available! " + reinitEx.Message;
                    m_pServerResponse.BatchServerState = BSBatchServerState.NotResponding;
                    m_pServerResponse.ServerMessage = "Unknown";
                    m_pServerResponse.ServerState = BSServerState.Stopped;
                    SendServerResponseToAllReceivers();
                    Task waitBatchServerTask = checkConnectionToBatchServerQueue();
                    if (waitBatchServerTask != null)
                    {
                        try
                        {
                            // Blocks this thread-pool thread until the retry loop connects. It
                            // throws only when the task faulted, which the task does only if its
                            // loop was broken by an exception.
                            waitBatchServerTask.Wait();
                        }
                        catch (Exception)
                        {
                            m_pServerResponse.BatchServerMessage = "After doing some connection attempts, QUADATO Batch Server Message Queues could not be reached! ";
                            if (waitBatchServerTask.Exception != null)
                            {
                                // Wait surfaces the task's failure as an AggregateException. Its
                                // message is appended to the receiver message.
                                m_pServerResponse.BatchServerMessage += waitBatchServerTask.Exception.Message;
                            }
                            m_pServerResponse.BatchServerState = BSBatchServerState.NotResponding;
                            m_pServerResponse.ServerMessage = "Unknown";
                            m_pServerResponse.ServerState = BSServerState.Stopped;
                            SendServerResponseToAllReceivers();
                        }
                    }
                }
                catch(Exception)
                {
                }

            }
        }


        /// <summary>
        /// Registers a new client receiver
        /// </summary>
        public void RegisterClientReceiver(IClientReceiver receiver)
        {
            // Taken under the same lock as the dispatch loops, so the list never changes while a
            // foreach walks it.
            if (Monitor.TryEnter(m_SyncBSClient, this.m_dMaxTimeToAcquireLock))
            {
                try
                {
                    // A receiver already in the list is not added again, so it gets each
                    // notification once.
                    if (!this.m_ClientReceiverList.Contains(receiver))
                    {
                        this.m_ClientReceiverList.Add(receiver);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(m_SyncBSClient);
                }
            }
        }

        /// <summary>
        /// Unregisters a client receiver
        /// </summary>
        public void UnRegisterClientReceiver(IClientReceiver receiver)
        {
            // Removing a receiver that is not in the list does nothing.
            if (Monitor.TryEnter(m_SyncBSClient, this.m_dMaxTimeToAcquireLock))
            {
                try
                {
                    m_ClientReceiverList.Remove(receiver);
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(m_SyncBSClient);
                }
            }
        }

        /// <summary>
        /// Gets all jobs of the job queue
        /// </summary>
        public BSJob[] GetAllJobs()
        {
            BSJob[] jobs = null;
            if (m_JobQueue != null)
            {
                // GetAllMessages returns a snapshot and leaves the messages in the queue.
                Message[] messages = m_JobQueue.GetAllMessages();
                if (messages != null)
                {
                    // Sized to the message count. Slots for messages that are not BSJob or fail to
                    // deserialise stay null at the end of the array.
                    jobs = new BSJob[messages.Length];
                    int index = 0;
                    foreach (Message msg in messages)
                    {
                        try
                        {
                            // The type test is exact, so subclasses of BSJob are skipped. Reading
                            // Body deserialises the message, so a bad message throws here and is
                            // skipped.
                            if (msg != null && msg.Body != null && msg.Body.GetType() == typeof(BSJob))
                            {
                                jobs[index++] = msg.Body as BSJob;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            if (jobs == null)
            {
                jobs = new BSJob[0];
            }
            return jobs;
        }

        /// <summary>
        /// Gets all commands of the command queue
        /// </summary>
        public BSCommand[] GetAllCommands()
        {
            BSCommand[] commands = null;
            if (m_CommandQueue != null)
            {
                Message[] messages = m_CommandQueue.GetAllMessages();
                if (messages != null)
                {
                    commands = new BSCommand[messages.Length];
                    int index = 0;
                    foreach (Message msg in messages)
                    {
                        try
                        {
                            if (msg != null && msg.Body != null && msg.Body.GetType() == typeof(BSCommand))
                            {
                                commands[index++] = msg.Body as BSCommand;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Trims the array to the commands actually read. For example, 5 messages with
                    // 1 unreadable give 4 commands.
                    Array.Resize(ref commands, index);
                }
            }
            if (commands == null)
            {
                commands = new BSCommand[0];
            }
            return commands;
        }

        /// <summary>
        /// Gets all job responses of the response queue
        /// </summary>
        public BSResponse[] GetAllResponses()
        {
            BSResponse[] responses = null;
            if (m_ResponseQueue != null)
            {
                Message[] messages = m_ResponseQueue.GetAllMessages();
                if (messages != null)
                {
                    responses = new BSResponse[messages.Length];
                    int index = 0;
                    foreach (Message msg in messages)
                    {
                        try
                        {
                            // The exact type test leaves out BSServerResponse messages on the same
                            // queue. Three job responses plus one server-state message give an
                            // array of 3.
                            if (msg != null && msg.Body != null && msg.Body.GetType() == typeof(BSResponse))
                            {
                                responses[index++] = msg.Body as BSResponse;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    Array.Resize(ref responses, index);
                }
            }
            if (responses == null)
            {
                responses = new BSResponse[0];
            }
            return responses;
        }

        /// <summary>
        /// Gets the current server state response
        /// </summary>
        public BSServerResponse GetServerResponse()
        {
            // Returns null when the client has no response queue or the matching message is not a
            // BSServerResponse. Errors from the peek reach the caller.
            BSServerResponse serverResponse = null;
            if (m_ResponseQueue != null)
            {
                Message msg = m_ResponseQueue.PeekByCorrelationId(m_ServerStateCorrelationId);
                if (msg != null && msg.Body != null && msg.Body.GetType() == typeof(BSServerResponse))
                {
                    serverResponse = msg.Body as BSServerResponse;
                }
            }
            return serverResponse;
        }

        /// <summary>
        /// Peek callback. Each call handles one message, then starts the next peek with the same
        /// cursor, so only one peek is pending at a time.
        /// </summary>
        void OnPeekResponse(IAsyncResult result)
        {
            if (!this.m_bInit)
            {
                return;
            }

            // If the lock is not free within five minutes, no new peek is started and the loop
            // ends until the next Init.
            if (Monitor.TryEnter(m_SyncBSClient, this.m_dMaxTimeToAcquireLock))
            {
                bool reinit = false;
                try
                {
                    // EndPeek throws MessageQueueException when the thirty-day wait runs out or
                    // the cursor's message is gone; the first catch below handles both.
                    Message msg = m_ResponseQueue.EndPeek(result);
                    try
                    {
                        if (msg != null && msg.Body != null)
                        {
                            if (msg.Body.GetType() == typeof(BSResponse))
                            {
                                BSResponse oResponse = (BSResponse)msg.Body;
                                SendResponseToAllReceivers(oResponse);
                            }
                            else if (msg.Body.GetType() == typeof(BSServerResponse))
                            {
                                // The stored state object is replaced, so later Reinit changes act
                                // on this new instance.
                                m_pServerResponse = (BSServerResponse)msg.Body;
                                SendServerResponseToAllReceivers();
                            }
                        }
                    }
                    catch (Exception) 
                    {
                    }

                    // Peek asynchronously for the next message. Use PeekAction.Next so we get the next message.
                    m_ResponseQueue.BeginPeek(this.m_QueueReceiveTimeOut, m_ResponseQueueCursor, PeekAction.Next, null, m_pProcessResponseCallBack);
                }
                catch (MessageQueueException)
                {
                    try
                    {
                        // A current message no longer exists. Move to the next message with the peek cursor (see m_ResponseQueueCursor as parameter)
                        m_ResponseQueueCursor.Close();
                        // The new cursor starts again at the front, so responses still in the
                        // queue are sent to receivers again.
                        m_ResponseQueueCursor = m_ResponseQueue.CreateCursor();

                        // Peek asynchronously for the next message from the start (PeekAction.Current uses the m_ResponseQueueCursor)
                        m_ResponseQueue.BeginPeek(this.m_QueueReceiveTimeOut, m_ResponseQueueCursor, PeekAction.Current, null, m_pProcessResponseCallBack);
                    }
                    catch (Exception)
                    {
                        // Something went wrong. Try to reinit the system!
                        reinit = true;
                    }
                }
                catch (Exception) 
                {
                    // Something went wrong. Try to reinit the system!
                    reinit = true;
                }
                finally
                {
                    // Released before Reinit because Reinit can wait on the reconnect task, whose
                    // Init needs this lock on another thread. Holding it would stall that Init for
                    // up to five minutes.
                    Monitor.Exit(m_SyncBSClient);
                    if (reinit)
                    {
                        try
                        {
                            Reinit();
                        }
                        catch (Exception)
                        {
                            // Try it anyway the next time.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups public queues by machine name, then by the server name that IstQuadatoBSQueue
        /// writes into QueueName. Queues failing that check are left out. For example, three queues
        /// of server S on machine M give {M: {S: [q1, q2, q3]}}.
        /// </summary>
        Dictionary<string, Dictionary<string, List<MessageQueue>>> GetKnownQuadatoPublicBatchServers()
        {
            Dictionary<string, Dictionary<string, List<MessageQueue>>> oMachineQuadato_QueueDic = new Dictionary<string,Dictionary<string,List<MessageQueue>>>();
            string QueueName = "";
            foreach (MessageQueue Q in System.Messaging.MessageQueue.GetPublicQueues())
            {
                if (Common.BSCommon.IstQuadatoBSQueue(Q.QueueName, ref QueueName))
                {
                    if (!oMachineQuadato_QueueDic.ContainsKey(Q.MachineName))
                    {
                        oMachineQuadato_QueueDic.Add(Q.MachineName, new Dictionary<string, List<MessageQueue>>());
                    }
                    if (!oMachineQuadato_QueueDic[Q.MachineName].ContainsKey(QueueName))
                    {
                        oMachineQuadato_QueueDic[Q.MachineName].Add(QueueName, new List<MessageQueue>());
                    }

                    oMachineQuadato_QueueDic[Q.MachineName][QueueName].Add(Q);
                }
            }
            return oMachineQuadato_QueueDic;
        }

        /// <summary>
        /// Runs under m_SyncBSClient, which the peek callback already holds. Monitor's reentrancy
        /// lets it enter again on the same thread.
        /// </summary>
        void SendResponseToAllReceivers(BSResponse oResponse)
        {
            if (Monitor.TryEnter(m_SyncBSClient, this.m_dMaxTimeToAcquireLock))
            {
                try
                {
                    foreach (IClientReceiver oReceiver in m_ClientReceiverList)
                    {
                        if (oReceiver != null)
                        {
                            try
                            {
                                // Each receiver's exception is caught separately, so one failing
                                // receiver does not stop delivery to the rest.
                                oReceiver.ReceiveResponse(oResponse);
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(m_SyncBSClient);
                }
            }
        }

        void SendServerResponseToAllReceivers()
        {
            // The same shared state object is passed to every receiver, not a copy made here.
            if (this.m_pServerResponse != null)
            {
                if (Monitor.TryEnter(m_SyncBSClient, this.m_dMaxTimeToAcquireLock))
                {
                    try
                    {
                        foreach (IClientReceiver oReceiver in m_ClientReceiverList)
                        {
                            if (oReceiver != null)
                            {
                                try
                                {
                                    oReceiver.ReceiveServerResponse(m_pServerResponse);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Monitor.Exit(m_SyncBSClient);
                    }
                }
            }
        }



        /// <summary>
        /// Starts at most one background retry loop and returns its task, or null when a loop is
        /// already running or the start failed.
        /// </summary>
        Task checkConnectionToBatchServerQueue()
        {
            Task taskCheckForQuadatoBatchServerQueue = null;
            // Only the caller that switches the flag from 0 to 1 starts a task. Calls during a
            // running loop, including the failing Init calls inside it, get null.
            if (System.Threading.Interlocked.CompareExchange(ref m_TaskCheckConnectionToBatchServerQueueStarted, 1, 0) == 0)
            {
                try
                {
                    TimeSpan tsConnectionToBatchServerQueueCheckPeriod = new TimeSpan(0, 0, 5);
                    taskCheckForQuadatoBatchServerQueue = Task.Factory.StartNew(() =>
                    {
                        bool isConnected = false;
                        string tryConnectionErrorMessage = "Check Connection to Batch server queue failed!";
                        try
                        {
                            while (!isConnected)
                            {
                                // Sleeps before each attempt, so the first retry comes five
                                // seconds after the failure, and later ones every five seconds.
                                System.Threading.Thread.Sleep(tsConnectionToBatchServerQueueCheckPeriod);
                                try
                                {
                                    // A failed Init throws and only updates the error text. The
                                    // loop ends only when Init returns true.
                                    isConnected = this.Init(m_machineName, m_QuadatoBatchServerQueueName);
                                }
                                catch (Exception tryInitEx)
                                {
                                    tryConnectionErrorMessage = tryInitEx.Message;
                                }
                            }
                        }
                        catch (Exception threadEx)
                        {
                            tryConnectionErrorMessage = threadEx.Message;
                        }
                        finally
                        {
                            // Cleared before the task ends, either way, so a later failure can
                            // start a new loop.
                            System.Threading.Interlocked.Exchange(ref m_TaskCheckConnectionToBatchServerQueueStarted, 0);
                        }

                        // Throw an error if something goes wrong.
                        if (!isConnected)
                        {
                            // Reached only when the outer catch broke the loop. The exception
                            // faults the task, which a waiting Reinit sees.
                            throw new BSClientException(tryConnectionErrorMessage);
                        }

                    });
                    
                }
                catch (Exception)
                {
                }
            }
            return taskCheckForQuadatoBatchServerQueue;
        }
        



    }// BSClient
}
