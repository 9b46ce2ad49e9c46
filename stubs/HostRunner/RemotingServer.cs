// Stand-in for the host's remoting endpoint (not the real platform): when the runner is started as
// "HostRunner.exe [add-ins] QuadatoServer /EPLANSERVERPORT:<port> /EPLANSERVERNAME:<name>", it hosts IQuadatoRemoting
// on net.tcp://localhost:<port>/IQuadatoRemoting, runs the remote calls through its registered actions, keeps the
// selection and locks of the projects it is asked about, and registers itself under HKCU\SOFTWARE\QUADATO\RemoteServer.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Microsoft.Win32;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Remoting;

namespace Quadato.HostRunner
{
    /// <summary>
    /// Serve registers a quit action tied to this one shared instance, which takes concurrent
    /// calls, then writes its registry entry and blocks until quit sets the event. ExecuteAction
    /// copies the caller's parameters in, parses and runs the action, then copies every parameter
    /// back and puts any exception text into the message. Selections, keyed by project name
    /// regardless of case, gather IDs until a call deselects all. Locking fails if the project is
    /// already locked, and unlocking fails if it is not locked. The asynchronous variants run the
    /// synchronous call and push its result over the caller's callback channel, while Connect,
    /// Disconnect, Ping and DisableSynchronizingCalls do nothing.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RemotingServer : IQuadatoRemoting
    {
        private readonly ManualResetEvent m_quit = new ManualResetEvent(false);
        private readonly Dictionary<string, HashSet<string>> m_selections = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> m_lockedProjects = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private class QuitAction : IEplAction
        {
            public RemotingServer Server;
            public bool Execute(ActionCallingContext ctx) { Server.m_quit.Set(); return true; }
            public bool OnRegister(ref string Name, ref int Ordinal) { Name = "quit"; return true; }
            public void GetActionProperties(ref ActionProperties actionProperties) { }
        }

        /// <summary>Hosts the service on the port, registers it, and returns when the action "quit" has run.</summary>
        public static void Serve(int port, string serverName)
        {
            var server = new RemotingServer();
            ActionManager.Register("quit", new QuitAction { Server = server });
            var binding = new NetTcpBinding(SecurityMode.None);
            var host = new ServiceHost(server);
            host.AddServiceEndpoint(typeof(IQuadatoRemoting), binding, "net.tcp://localhost:" + port + "/IQuadatoRemoting");
            host.Open();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\QUADATO\\RemoteServer\\" + port))
            {
                key.SetValue("QuadatoFullPath", typeof(RemotingServer).Assembly.Location);
                key.SetValue("ServerName", serverName);
                key.SetValue("QuadatoProductVersion", new Quadato.DorvaLix.System.EplApplication().Version);
                key.SetValue("QuadatoProductVariant", "");
                key.SetValue("ProcessID", global::System.Diagnostics.Process.GetCurrentProcess().Id, RegistryValueKind.DWord);
                key.SetValue("ProcessType", Environment.Is64BitProcess ? "x64" : "x86");
            }
            server.m_quit.WaitOne();
            Thread.Sleep(500);   // lets the answer to "quit" reach the client
            host.Abort();
        }

        public bool ExecuteAction(string strAction, ref CallingContext oContext)
        {
            var ctx = new ActionCallingContext();
            foreach (var parameter in oContext.Parameters)
                ctx.AddParameter(parameter.Key, Convert.ToString(parameter.Value));
            bool bOk;
            try
            {
                string name = CommandLineInterpreter.Parse(strAction, ctx);
                bOk = new CommandLineInterpreter().Execute(name, ctx);
                oContext.Message = "";
            }
            catch (Exception e)
            {
                bOk = false;
                oContext.Message = e.Message;
            }
            foreach (string name in ctx.GetParameters())
            {
                string value = "";
                ctx.GetParameter(name, ref value);
                oContext.Set(name, value);
            }
            oContext.Succeed = bOk;
            return bOk;
        }

        public void ExecuteActionAsynch(string strAction, CallingContext oContext)
        {
            ExecuteAction(strAction, ref oContext);
            Answer(new QuadatoResponse(oContext));
        }

        public QuadatoResponse SelectObjects(string strFullProjectName, StringCollection objectIds, bool bDeselectAll)
        {
            var response = new QuadatoResponse();
            lock (m_selections)
            {
                HashSet<string> selection;
                if (!m_selections.TryGetValue(strFullProjectName, out selection) || bDeselectAll)
                    m_selections[strFullProjectName] = selection = new HashSet<string>();
                foreach (string id in objectIds ?? new StringCollection())
                    selection.Add(id);
                response.Set("selection", string.Join(";", selection));
            }
            response.Succeed = true;
            return response;
        }

        public void SelectObjectsAsynch(string strFullProjectName, StringCollection objectIds, bool bDeselectAll)
        {
            Answer(SelectObjects(strFullProjectName, objectIds, bDeselectAll));
        }

        public QuadatoResponse LockUnlockAllObjects(string strFullProjectName, bool bLock)
        {
            var response = new QuadatoResponse();
            lock (m_lockedProjects)
                response.Succeed = bLock ? m_lockedProjects.Add(strFullProjectName) : m_lockedProjects.Remove(strFullProjectName);
            if (!response.Succeed)
                response.Message = strFullProjectName + (bLock ? " is locked already" : " is not locked");
            return response;
        }

        public void LockUnlockAllObjectsAsynch(string strFullProjectName, bool bLock)
        {
            Answer(LockUnlockAllObjects(strFullProjectName, bLock));
        }

        private static void Answer(QuadatoResponse response)
        {
            response.AsyncCallCompleted = true;
            OperationContext.Current.GetCallbackChannel<IQuadatoRemotingCallBack>().SendResponseToClient(response);
        }

        public void Connect() { }
        public void Disconnect() { }
        public void Ping() { }
        public void DisableSynchronizingCalls(bool bDisable) { }
    }
}
