/*
 * Connects to a script-synchronization service over a duplex net.tcp WCF channel through one
 * shared Client instance, sends it string messages and receives string callbacks. Connect builds
 * the endpoint, binding, callback context and channel factory. It registers the client itself as
 * an endpoint behavior so ApplyClientBehavior can install it as the callback error handler, then
 * asks the server to accept the client. Callbacks go to an optional IClientReceiver and then
 * update the wait state set by WaitForOthers. A failed ping after an error, or a ServerStopped
 * message, sets the state to -99, after which WaitForOthers sends nothing.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;

namespace Quadato.MiveVio.ScriptSynchronizer
{
    public interface IClientReceiver
    {
        void ReceiveFromServer(string info);
    }

    public class Client : IScriptSynchronizerCallback, IEndpointBehavior, IErrorHandler
    {
        /// <summary>
        /// The only instance, since the constructor is private; callers reach it through Instance.
        /// </summary>
        private static readonly Client m_Instance = new Client();

        private NetTcpBinding m_Binding;
        private InstanceContext m_InstContext;
        private EndpointAddress m_EndPoint;
        DuplexChannelFactory<IScriptSynchronizer> m_channelFactory;
        private IScriptSynchronizer m_pServiceProxy;
        private bool m_bConnected;

        private IClientReceiver m_ScriptSynchronizerReceiver;
        private int m_nWaitingFor;   // value > 0 : waiting for a project syncing a modifcation that reaches the pos.
                                     // value = 0 : waiting for a project registering itself as listener
                                     // value = -1 : doesnt wait for anyone | value = -99 : server was closed


        private Client()
        {
            m_nWaitingFor = -1;
        }

        /// <summary>
        /// Runs for errors on the callback dispatcher. The connection is torn down only if the
        /// server no longer answers a ping. Returning true reports the error as handled.
        /// </summary>
        public bool HandleError(Exception error)
        {
            if (!Ping())
            {
                m_nWaitingFor = -99; // Server was stopped
                Disconnect();
            }
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion ver, ref Message msg)
        {
        }

        void IEndpointBehavior.AddBindingParameters(
                      ServiceEndpoint endpoint,
                      BindingParameterCollection bindingParameters)
        { }

        void IEndpointBehavior.ApplyClientBehavior(
                      ServiceEndpoint serviceendpoint,
                      ClientRuntime clientruntime)
        {
            try
            {
                // Hooking into the callback dispatcher makes HandleError see faults in incoming
                // server calls.
                clientruntime.CallbackDispatchRuntime.ChannelDispatcher.ErrorHandlers.Add(this);
            }
            catch (Exception)
            {
                // No callback channel dispatcher on this runtime (Mono): run without the error handler
            }
        }

        void IEndpointBehavior.ApplyDispatchBehavior(
                      ServiceEndpoint endpoint,
                      EndpointDispatcher endpointDispatcher)
        { }

        void IEndpointBehavior.Validate(
                      ServiceEndpoint endpoint)
        { }

        public static Client Instance
        {
            get
            {
                return m_Instance;
            }
        }

        public void Connect(string strHost, string strPort)
        {
            // A second Connect releases the previous factory first, so only one channel is live at
            // a time.
            if (m_channelFactory != null)
                Disconnect();

            string strEndPointAddress = "net.tcp://" + strHost + ":" + strPort + "/IScriptSynchronizer";
            m_EndPoint = new EndpointAddress(strEndPointAddress);

            m_Binding = new NetTcpBinding();

            // Wrapping this object means server callbacks such as ReceiveFromServer are delivered
            // to the singleton.
            m_InstContext = new InstanceContext(this);

            m_channelFactory = new DuplexChannelFactory<IScriptSynchronizer>(m_InstContext, m_Binding, m_EndPoint);
            m_channelFactory.Endpoint.Behaviors.Add(this);

            m_pServiceProxy = m_channelFactory.CreateChannel();

            // The connected flag is the server's answer. Exceptions from ConnectClient reach the
            // caller.
            m_bConnected = m_pServiceProxy.ConnectClient();
        }

        public void Disconnect()
        {
            if (m_channelFactory != null)
            {
                try
                {
                    // The server is told about the disconnect only when it accepted the client.
                    // Failures are ignored so teardown still completes.
                    if ((m_pServiceProxy != null) && (m_bConnected))
                        m_pServiceProxy.DisconnectClient();
                }
                catch (Exception)
                {
                }

                try
                {
                    m_channelFactory.Close();
                }
                catch (Exception)
                {
                    // Close can throw on a faulted channel, and Abort then releases it without a
                    // graceful shutdown.
                    m_channelFactory.Abort();
                }

                m_EndPoint = null;
                m_Binding = null;
                m_InstContext = null;
                m_channelFactory = null;
                m_pServiceProxy = null;

                m_bConnected = false;
            }
        }

        public string SendToServer(string info)
        {
            // "-1" is returned when there is no accepted connection. Exceptions from the proxy
            // call are not caught here.
            string ret = "-1";
            if ((m_pServiceProxy != null) && (m_bConnected))
            {
                ret = m_pServiceProxy.SendToServer(info);
            }

            return ret;
        }

        public bool Ping()
        {
            bool bRet = false;
            if ((m_pServiceProxy != null) && (m_bConnected))
            {
                try
                {
                    // Any exception, such as a dropped connection, counts as a failed ping.
                    bRet = m_pServiceProxy.Ping();
                }
                catch (Exception)
                {
                }
            }

            return bRet;
        }

        public void RegisterScriptSynchronizerReceiver(IClientReceiver receiver)
        {
            m_ScriptSynchronizerReceiver = receiver;
        }

        public void UnRegisterScriptSynchronizerReceiver()
        {
            m_ScriptSynchronizerReceiver = null;
        }

        public void ReceiveFromServer(string info)
        {
            // The registered receiver sees every message before the wait state is examined.
            if (m_ScriptSynchronizerReceiver != null)
            {
                m_ScriptSynchronizerReceiver.ReceiveFromServer(info);
            }

            if (info.StartsWith("PosReached:") == true)
            {
                // 11 is the length of "PosReached:", so "PosReached:42" yields "42". int.Parse
                // throws if the rest is not a number.
                string strPos = info.Substring(11);
                strPos.Trim();

                // is the received pos reached the updated pos we are waiting for ?
                if (int.Parse(strPos) == m_nWaitingFor)
                {
                    // Clearing to -1 makes IsWaiting return false.
                    m_nWaitingFor = -1;
                }
            }
            else if (info == "ServerStopped")
            {
                m_nWaitingFor = -99; // Server was stopped
                // Only the flag is cleared; the proxy and factory remain until Disconnect is
                // called.
                m_bConnected = false;
            }
        }

        public bool IsConnected()
        {
            return m_bConnected;
        }

        public bool IsWaiting()
        {
            // True for 0 and positive positions, false for -1 and -99.
            return m_nWaitingFor < 0 ? false : true;
        }

        public void WaitForOthers(int nCurrentPos, int nWaitingFor)
        {
            if (m_nWaitingFor != -99) // if not server closed
            {
                // WaitForOthers(3, 5) sends "WaitForOthers:3,5" and waits until "PosReached:5"
                // arrives. The state is set even if the send is skipped for lack of a connection.
                m_nWaitingFor = nWaitingFor;
                string strMsgWait = "WaitForOthers:" + nCurrentPos.ToString() + "," + nWaitingFor.ToString();
                SendToServer(strMsgWait);
            }
        }
    }
}
