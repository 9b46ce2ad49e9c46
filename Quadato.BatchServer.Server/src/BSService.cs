/*
 * Hosts a single WCF service object that passes client requests to one registered IServerReceiver
 * and pushes responses and state back through a duplex callback channel. The client must call
 * Connect before SendResponse, StopQuadatoServer or SendQuadatoServerState deliver anything.
 * Incoming operations do nothing, or return defaults, until a receiver is registered. Two static
 * locks guard the receiver and the callback. The error handler clears the callback on any handled
 * error, so pushes stop until the client connects again.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Collections.ObjectModel;


namespace Quadato.BatchServer.Server
{
    /// <summary>
    /// With InstanceContextMode.Single, one object serves every client. Reentrant concurrency lets
    /// an operation call back out to the client without deadlocking the service.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class BSService : IQuadatoBatchService, IServiceBehavior, IDisposable
    {
        #region ERROR-HANDLING

        /// <summary>
        /// Adds the same handler to every channel dispatcher so errors on any endpoint reach it. A
        /// dispatcher that is not a ChannelDispatcher makes the cast throw.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcherBase dispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                ChannelDispatcher dispatcher = (ChannelDispatcher)dispatcherBase;
                dispatcher.ErrorHandlers.Add(m_ErrorHandler);
            }
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters)
        {
        }

        public void Validate(ServiceDescription description, ServiceHostBase serviceHostBase)
        {

        }
        #endregion ERROR-HANDLING

        /// <summary>
        /// HandleError drops the shared callback so later sends skip a channel that may be faulted.
        /// Returning true marks the error as handled. ProvideFault leaves the fault message as WCF
        /// builds it.
        /// </summary>
        private class MyErrorHandler : IErrorHandler
        {

            public bool HandleError(Exception error)
            {
                lock (m_SyncServerCallBack)
                {
                    m_IBatchServerCallBack = null;
                }

                return true;
            }

            public void ProvideFault(Exception error, MessageVersion ver, ref Message msg)
            {
            }

        }

        private MyErrorHandler m_ErrorHandler;
        /// <summary>
        /// Static, so only one client callback exists at a time; the most recent Connect wins.
        /// </summary>
        private static IBatchServerCallBack m_IBatchServerCallBack = null;
        private IServerReceiver m_ServerReceiver;

        /// <summary>
        /// Set by the constructor. A later construction replaces the earlier instance.
        /// </summary>
        private static BSService m_Instance = null;

        public BSService()
        {
            m_ErrorHandler = new MyErrorHandler();
            m_Instance = this;
        }
        public void Dispose()
        {
        }

        public void RegisterServerReceiver(IServerReceiver receiver)
        {
            lock (m_SyncServerReceiver)
            {
                m_ServerReceiver = receiver;
            }
        }

        /// <summary>
        /// The argument is ignored; whatever receiver is registered is cleared.
        /// </summary>
        public void UnRegisterServerReceiver(IServerReceiver receiver)
        {
            lock (m_SyncServerReceiver)
            {
                m_ServerReceiver = null;
            }
        }

        /// <summary>
        /// The unlocked check skips the lock when no client is connected. The check inside the lock
        /// is needed because Connect or HandleError may change the field in between. The callback
        /// runs while the lock is held, so a slow client blocks Connect and HandleError.
        /// </summary>
        public void SendResponse(BSResponse response)
        {
            if (m_IBatchServerCallBack != null)
            {
                lock (m_SyncServerCallBack)
                {
                    if (m_IBatchServerCallBack != null)
                    {
                        m_IBatchServerCallBack.SendResponse(response);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same locked check as SendResponse before asking the client side to stop.
        /// </summary>
        public void StopQuadatoServer()
        {
            if (m_IBatchServerCallBack != null)
            {
                lock (m_SyncServerCallBack)
                {
                    if (m_IBatchServerCallBack != null)
                    {
                        m_IBatchServerCallBack.StopQuadatoServer();
                    }
                }
            }
        }

        public void SendQuadatoServerState(BSServerState serverState)
        {
            if (m_IBatchServerCallBack != null)
            {
                lock (m_SyncServerCallBack)
                {
                    if (m_IBatchServerCallBack != null)
                    {
                        m_IBatchServerCallBack.SendQuadatoState(serverState);
                    }
                }
            }
        }

        public static BSService Instance
        {
            get { return m_Instance; }
        }

        #region IQuadatoService

        /// <summary>
        /// Stores the calling session's callback channel, replacing any earlier one. This only
        /// works inside a service operation on a duplex contract, where OperationContext.Current is
        /// set.
        /// </summary>
        public bool Connect()
        {
            bool res = false;

            lock (m_SyncServerCallBack)
            {
                m_IBatchServerCallBack = OperationContext.Current.GetCallbackChannel<IBatchServerCallBack>();
                res = m_IBatchServerCallBack != null;
            }

            return res;
        }

        /// <summary>
        /// If no receiver is registered, the job is dropped without notice, and the bool returned
        /// by ReceiveJob is discarded.
        /// </summary>
        public void SendJob(BSJob job)
        {
            if (m_ServerReceiver != null)
            {
                lock (m_SyncServerReceiver)
                {
                    if (m_ServerReceiver != null)
                    {
                        m_ServerReceiver.ReceiveJob(job);
                    }
                }
            }

        }

        public BSServerState GetStatus()
        {
            // Returns 0 when no receiver is registered.
            BSServerState serverState = 0;
            if (m_ServerReceiver != null)
            {
                lock (m_SyncServerReceiver)
                {
                    if (m_ServerReceiver != null)
                    {
                        serverState = m_ServerReceiver.GetStatus();
                    }
                }
            }

            return serverState;
        }

        public string GetVersion()
        {
            // Returns an empty string when no receiver is registered.
            string version = "";
            if (m_ServerReceiver != null)
            {
                lock (m_SyncServerReceiver)
                {
                    if (m_ServerReceiver != null)
                    {
                        version = m_ServerReceiver.GetVersion();
                    }
                }
            }

            return version;
        }

        public void CancelJob()
        {
            if (m_ServerReceiver != null)
            {
                lock (m_SyncServerReceiver)
                {
                    if (m_ServerReceiver != null)
                    {
                        m_ServerReceiver.CancelJob();
                    }
                }
            }
        }

        public void ServerShutdown()
        {
            if (m_ServerReceiver != null) {
                lock (m_SyncServerReceiver)
                {
                    if (m_ServerReceiver != null)
                    {
                        m_ServerReceiver.ServerShutdown();
                    }
                }
            }
        }

        public void SendJobFileServerPath(string strJobFileServerPath)
        {
            if (m_ServerReceiver != null)
            {
                lock (m_SyncServerReceiver)
                {
                    if (m_ServerReceiver != null)
                    {
                        m_ServerReceiver.ReceiveJobFileServerPath(strJobFileServerPath);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing; a call that completes shows the channel is still usable.
        /// </summary>
        public void Ping()
        {
        }
        #endregion IQuadatoService

        /// <summary>
        /// These are static because the callback field they guard is static and is also cleared
        /// from the nested error handler.
        /// </summary>
        static object m_SyncServerCallBack = new object();
        static object m_SyncServerReceiver = new object();
    }
}
