/*
 * Lets several script clients, each on its own WCF session, wait until the others reach a given
 * position. ConnectClient registers the caller by session id. SendToServer with
 * "WaitForOthers:<current>,<waitFor>" stores the caller's position and target. After each connect,
 * disconnect or report, checkPosReached runs under the list lock and sends "PosReached:<n>"
 * through the client's callback. StopServer sends "ServerStopped" to each client and empties the
 * list.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Quadato.MiveVio.ScriptSynchronizer
{
    [ServiceContract(CallbackContract = typeof(IScriptSynchronizerCallback))]
    public interface IScriptSynchronizer
    {
        [OperationContract]
        bool ConnectClient();

        [OperationContract]
        void DisconnectClient();

        [OperationContract]
        string SendToServer(string info);

        [OperationContract]
        bool Ping();
    }

    public interface IScriptSynchronizerCallback
    {
        [OperationContract(IsOneWay = true)]
        void ReceiveFromServer(string info);
    }

    /// <summary>
    /// A single instance serves every session and calls may run concurrently, so every access to
    /// m_listClients happens under lock(m_listClients); checkPosReached and send take no lock and
    /// rely on the caller holding it.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ScriptSynchronizerService : IScriptSynchronizer
    {
        /// <summary>
        /// One entry per WCF session, found again through OperationContext.Current.SessionId.
        /// </summary>
        private class ConnectedClient
        {
            public string SessionId;
            public IScriptSynchronizerCallback Callback;
            public int nCurrentPos;      // last position the script reported
            public int nWaitingFor = -1; // position it waits for, -1 : doesnt wait
        }

        /// <summary>
        /// Holds the registered clients and also serves as the lock object.
        /// </summary>
        private List<ConnectedClient> m_listClients = new List<ConnectedClient>();

        public ScriptSynchronizerService()
        {
        }

        public bool ConnectClient()
        {
            lock (m_listClients)
            {
                // A repeated ConnectClient from the same session adds no second entry and only
                // re-runs the check.
                if (findCaller() == null)
                    m_listClients.Add(new ConnectedClient { SessionId = OperationContext.Current.SessionId, Callback = OperationContext.Current.GetCallbackChannel<IScriptSynchronizerCallback>() });
                // A wait can only be released once a second client is present, so a new connection
                // may release clients that are already waiting.
                checkPosReached();
            }
            return true;
        }

        public void DisconnectClient()
        {
            lock (m_listClients)
            {
                // Removing a client that lagged behind can release the others. Example: A waits
                // for 5, B is at 3 and C is at 6; when B disconnects, A gets "PosReached:5". An
                // unknown session passes null, and the list is left unchanged.
                m_listClients.Remove(findCaller());
                checkPosReached();
            }
        }

        public string SendToServer(string info)
        {
            lock (m_listClients)
            {
                ConnectedClient caller = findCaller();
                // A session that never connected gets "-1". Every other message returns "0", even
                // when it is not recognised.
                if (caller == null)
                    return "-1";

                // "WaitForOthers:<current>,<waitFor>"
                if (info.StartsWith("WaitForOthers:") == true)
                {
                    // 14 is the length of "WaitForOthers:". "WaitForOthers:3,5" gives current 3
                    // and waitFor 5; text without a comma or with a non-number throws while the
                    // lock is held.
                    string[] strPos = info.Substring(14).Split(',');
                    caller.nCurrentPos = int.Parse(strPos[0]);
                    caller.nWaitingFor = int.Parse(strPos[1]);
                    checkPosReached();
                }
            }
            return "0";
        }

        public bool Ping()
        {
            return true;
        }

        public void StopServer()
        {
            lock (m_listClients)
            {
                // Iterates over a copy because send removes a client whose callback throws.
                foreach (ConnectedClient client in m_listClients.ToArray())
                    send(client, "ServerStopped");
                m_listClients.Clear();
            }
        }

        // a waiting client is told its position is reached once another client is connected
        // and every other client has reached it (position 0 : another client registered)
        private void checkPosReached()
        {
            // Iterates over a copy because send may remove entries from m_listClients.
            foreach (ConnectedClient client in m_listClients.ToArray())
            {
                if (client.nWaitingFor < 0 || m_listClients.Count < 2)
                    continue;
                // Ignores the client's own position. Example: A waits for 5, B is at 5 and C is at
                // 4; A stays waiting until C reports at least 5.
                if (m_listClients.TrueForAll(other => other == client || other.nCurrentPos >= client.nWaitingFor))
                {
                    int nPos = client.nWaitingFor;
                    // Cleared before sending, so each wait is answered once.
                    client.nWaitingFor = -1;
                    send(client, "PosReached:" + nPos.ToString());
                }
            }
        }

        private void send(ConnectedClient client, string info)
        {
            try
            {
                client.Callback.ReceiveFromServer(info);
            }
            catch (Exception)
            {
                // A client whose callback throws is dropped without any notice.
                m_listClients.Remove(client);
            }
        }

        private ConnectedClient findCaller()
        {
            // Reads the session of the current operation, so it only works inside a service call.
            return m_listClients.Find(client => client.SessionId == OperationContext.Current.SessionId);
        }
    }
}
