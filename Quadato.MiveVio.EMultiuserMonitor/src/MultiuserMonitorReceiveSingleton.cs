/*
 * Keeps one process-wide WCF duplex connection to a multiuser monitor service and passes its
 * callbacks on to registered receivers. The first registerReceiver opens a net.tcp channel to the
 * given server and port, connects as a passive client and starts receiving. Unregistering the last
 * receiver stops and drops the channel, so a later registration reconnects. Callbacks may arrive
 * concurrently on any thread, so the receiver list is locked on itself and receivers are called on
 * a copy, outside the lock.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Quadato.MiveVio.EMultiuserMonitor;

namespace Quadato.MiveVio.MultiuserMonitorClient
{
    /// <summary>
    /// Consumers implement this; receive gets every forwarded info, including those from
    /// disconnectClient, and setServerShutDown is called when the service reports shutdown.
    /// </summary>
    public interface IMultiuserMonitorReceive
    {
        void receive(QuadatoSystemInfo info);

        void setServerShutDown();
    }

    // passive client of the monitor service: hands every info it receives to the registered receivers
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class MultiuserMonitorReceiveSingleton : IWCFMultiUserMonitorCallback
    {
        /// <summary>
        /// Created when the type initializes; the private constructor leaves getInstance as the
        /// only access.
        /// </summary>
        private static readonly MultiuserMonitorReceiveSingleton m_Instance = new MultiuserMonitorReceiveSingleton();

        private List<IMultiuserMonitorReceive> m_listReceivers = new List<IMultiuserMonitorReceive>();
        private DuplexChannelFactory<IWCFMultiUserMonitor> m_channelFactory;
        private IWCFMultiUserMonitor m_pServiceProxy;
        /// <summary>
        /// Set only by disconnectServer and never reset within this class.
        /// </summary>
        private bool m_bServerIsShutDown;

        private MultiuserMonitorReceiveSingleton()
        {
        }

        public static MultiuserMonitorReceiveSingleton getInstance()
        {
            return m_Instance;
        }

        public bool getServerIsShutDown()
        {
            return m_bServerIsShutDown;
        }

        public void registerReceiver(IMultiuserMonitorReceive receiver, string strServer, string strPort)
        {
            lock (m_listReceivers)
            {
                // Server and port are used only when no proxy exists; later calls with other
                // values reuse the current connection.
                if (m_pServiceProxy == null)
                {
                    try
                    {
                        m_channelFactory = new DuplexChannelFactory<IWCFMultiUserMonitor>(new InstanceContext(this), new NetTcpBinding(),
                            new EndpointAddress("net.tcp://" + strServer + ":" + strPort + "/IWCFMultiUserMonitor"));
                        m_pServiceProxy = m_channelFactory.CreateChannel();
                        m_pServiceProxy.connectPassiveClient();
                        m_pServiceProxy.startReceive();
                    }
                    catch (Exception)
                    {
                        // On a connection failure the channel is aborted and the method returns
                        // without adding the receiver or raising an error.
                        close();
                        return;
                    }
                }
                // Registering the same receiver twice keeps a single entry.
                if (!m_listReceivers.Contains(receiver))
                    m_listReceivers.Add(receiver);
            }
        }

        public void unregisterReceiver(IMultiuserMonitorReceive receiver)
        {
            lock (m_listReceivers)
            {
                m_listReceivers.Remove(receiver);
                if (m_listReceivers.Count == 0 && m_pServiceProxy != null)
                {
                    try
                    {
                        // Failures during shutdown are swallowed, and close() still aborts and
                        // clears the fields, so the object always ends disconnected.
                        m_pServiceProxy.stopReceive();
                        m_pServiceProxy.disconnectPassiveClient();
                        m_channelFactory.Close();
                    }
                    catch (Exception)
                    {
                    }
                    close();
                }
            }
        }

        public void disconnectServer()
        {
            m_bServerIsShutDown = true;
            // Receivers are notified from a copy without holding the lock, then the list is
            // cleared and the channel dropped.
            foreach (IMultiuserMonitorReceive receiver in receivers())
                receiver.setServerShutDown();
            lock (m_listReceivers)
            {
                m_listReceivers.Clear();
                close();
            }
        }

        public void disconnectClient(QuadatoSystemInfo sysInfo)
        {
            sendToClient(sysInfo);
        }

        public void sendToClient(QuadatoSystemInfo info)
        {
            foreach (IMultiuserMonitorReceive receiver in receivers())
                receiver.receive(info);
        }

        public void getClientStatus()
        {
        }

        public void checkClientStatus()
        {
        }

        private IMultiuserMonitorReceive[] receivers()
        {
            lock (m_listReceivers)
            {
                // Returning a copy lets callers iterate outside the lock while receivers register
                // or unregister.
                return m_listReceivers.ToArray();
            }
        }

        private void close()
        {
            // Abort tears the channel down without waiting for the service; every caller in this
            // class already holds the list lock here.
            if (m_channelFactory != null)
                m_channelFactory.Abort();
            m_channelFactory = null;
            m_pServiceProxy = null;
        }
    }
}
