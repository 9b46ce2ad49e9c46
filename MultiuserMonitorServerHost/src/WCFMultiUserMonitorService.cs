/*
 * The multi-user monitor service: keeps the callback channel of each connected client (active or
 * passive, by session), the last info each client sent, and relays each info to the clients that
 * receive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using Quadato.MiveVio.EMultiuserMonitor;

namespace Quadato.MiveVio.MultiuserMonitorService
{
    /// <summary>
    /// With a single instance and multiple concurrency, one service object handles every session on
    /// concurrent threads, so each access to m_mapClients is made under a lock on that dictionary.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WCFMultiUserMonitorService : IWCFMultiUserMonitor
    {
        /// <summary>
        /// One entry per session: its callback channel, the last info it sent (null until its first
        /// sendToServer), and whether it currently receives relayed infos (false until
        /// startReceive).
        /// </summary>
        private class MonitorClient
        {
            public IWCFMultiUserMonitorCallback Callback;
            public QuadatoSystemInfo LastInfo;
            public bool bReceive;
        }

        /// <summary>
        /// Keyed by WCF session id; it is also the lock object for every method that touches
        /// clients.
        /// </summary>
        private Dictionary<string, MonitorClient> m_mapClients = new Dictionary<string, MonitorClient>();

        public WCFMultiUserMonitorService()
        {
        }

        public void connectPassiveClient()
        {
            // A passive client is registered exactly like an active one; only disconnecting
            // differs.
            connectClient();
        }

        public void disconnectPassiveClient()
        {
            lock (m_mapClients)
            {
                // Removes the entry without any callback, so unlike disconnectClient, receivers
                // are never told that a passive client left.
                m_mapClients.Remove(OperationContext.Current.SessionId);
            }
        }

        public void connectClient()
        {
            lock (m_mapClients)
            {
                // A repeated connect from the same session keeps the existing entry, so its
                // LastInfo and bReceive survive.
                if (!m_mapClients.ContainsKey(OperationContext.Current.SessionId))
                    m_mapClients[OperationContext.Current.SessionId] = new MonitorClient { Callback = OperationContext.Current.GetCallbackChannel<IWCFMultiUserMonitorCallback>() };
            }
        }

        public void disconnectClient()
        {
            lock (m_mapClients)
            {
                MonitorClient client;
                if (m_mapClients.TryGetValue(OperationContext.Current.SessionId, out client))
                {
                    m_mapClients.Remove(OperationContext.Current.SessionId);
                    // Only a client that has sent info is announced. It was removed first, so
                    // receivers(null) cannot include it.
                    if (client.LastInfo != null)
                        foreach (MonitorClient receiver in receivers(null))
                            send(receiver, () => receiver.Callback.disconnectClient(client.LastInfo));
                }
            }
        }

        public void sendToServer(QuadatoSystemInfo info)
        {
            lock (m_mapClients)
            {
                MonitorClient client;
                // For an unregistered session, client stays null; the info is not stored but is
                // still relayed, and receivers(null) excludes nobody.
                if (m_mapClients.TryGetValue(OperationContext.Current.SessionId, out client))
                    client.LastInfo = info;
                foreach (MonitorClient receiver in receivers(client))
                    send(receiver, () => receiver.Callback.sendToClient(info));
            }
        }

        public void startReceive()
        {
            lock (m_mapClients)
            {
                MonitorClient receiver;
                if (m_mapClients.TryGetValue(OperationContext.Current.SessionId, out receiver))
                {
                    // The entry comes from a copy of the values, because send may remove
                    // unreachable clients while the loop runs.
                    receiver.bReceive = true;
                    // a new receiver gets the last state of each client
                    foreach (MonitorClient client in new List<MonitorClient>(m_mapClients.Values))
                        if (client.LastInfo != null && client != receiver)
                            send(receiver, () => receiver.Callback.sendToClient(client.LastInfo));
                }
            }
        }

        public void stopReceive()
        {
            lock (m_mapClients)
            {
                MonitorClient receiver;
                if (m_mapClients.TryGetValue(OperationContext.Current.SessionId, out receiver))
                    receiver.bReceive = false;
            }
        }

        public void ping()
        {
        }

        public void logMessage(string strMessage)
        {
            EventLog.WriteEntry("EplanMultiuserMonitor", strMessage, EventLogEntryType.Information);
        }

        public void stopServer()
        {
            lock (m_mapClients)
            {
                // A copy is iterated because a failing send removes entries. All entries are
                // cleared afterwards, whether or not their notification succeeded.
                foreach (MonitorClient client in new List<MonitorClient>(m_mapClients.Values))
                    send(client, () => client.Callback.disconnectServer());
                m_mapClients.Clear();
            }
        }

        private List<MonitorClient> receivers(MonitorClient sender)
        {
            // Returns a new list, so callers can loop over it while send removes entries from the
            // dictionary.
            return new List<MonitorClient>(m_mapClients.Values).FindAll(client => client.bReceive && client != sender);
        }

        // a client that cannot be reached any more is dropped
        private void send(MonitorClient client, Action call)
        {
            try
            {
                call();
            }
            catch (Exception)
            {
                // MonitorClient does not hold its session key, so entries are found by value; the
                // pairs are copied first because removing from a dictionary during its own
                // enumeration would throw. This runs under the caller's lock.
                foreach (KeyValuePair<string, MonitorClient> entry in new List<KeyValuePair<string, MonitorClient>>(m_mapClients))
                    if (entry.Value == client)
                        m_mapClients.Remove(entry.Key);
            }
        }
    }
}
