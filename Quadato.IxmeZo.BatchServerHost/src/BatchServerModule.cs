/*
 * Runs a net.tcp service inside the host application as an action driven by a "command" parameter.
 * "start" opens a ServiceHost around a BSService, registers the shared server receiver and
 * switches the application to show no dialogs. "stop" unregisters the receiver, stops the server,
 * closes the host and restores the earlier quiet mode. The host, service instance and started flag
 * live in instance fields, so stop only shuts anything down after a start on the same object. The
 * module's exit hook finds the action by its registered name and runs it with "stop".
 */
using System;
using System.ServiceModel;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.System;
using Quadato.BatchServer;
using Quadato.BatchServer.Server;

namespace Quadato.IxmeZo.BatchServerHost
{
    public class HostEplanBatchServerAction : IEplAction
    {
        public bool Execute(
            ActionCallingContext ctx)
        {
            // Stays false for a null context, an empty or unknown command, a start on a running
            // server, or a stop with nothing running.
            bool bRet = false;
            if (ctx == null)
            {
                return bRet;
            }
            string mode = "";
            ctx.GetParameter("command", ref mode);          // "start" or "stop"
            if (string.IsNullOrEmpty(mode))
                return bRet;

            // The command is lower-cased first, so "Start" and "START" also match; any other value
            // skips both cases.
            switch (mode.ToLower())
            {
                case "start":
                    if (m_ServerStarted == false)
                    {
                        m_Servicehost = new ServiceHost(new BSService());

                        NetTcpBinding ret = null;

                        // The named binding is read from configuration; if it is missing or
                        // invalid the constructor throws and a default NetTcpBinding is used.
                        try
                        {
                            ret = new NetTcpBinding("EplanBatchServerServerBindingConfig");
                        }
                        catch (Exception e)
                        {
                            ret = new NetTcpBinding();
                        }
                        string port = "";
                        ctx.GetParameter("port", ref port);
                        if(string.IsNullOrEmpty(port)==true)
                        {
                            port = "50000";
                        }

                        string serviceAddress = "net.tcp://localhost:" + port + "/IEplanBatchService";
                        m_Servicehost.AddServiceEndpoint(typeof(IQuadatoBatchService), ret, serviceAddress);
                        m_Servicehost.Open();

                        // Instance is read after Open; if it is null, start returns false and the
                        // started flag stays false, so a later stop skips the shutdown block.
                        m_ServiceInstance = BSService.Instance;


                        bRet = m_ServerStarted = m_ServiceInstance != null;

                        if (m_ServiceInstance != null)
                        {
                            BSServerReceiver.getInstance().ServerStarted();
                            IServerReceiver receiver = BSServerReceiver.getInstance();
                            if (receiver != null)
                            {
                                m_ServiceInstance.RegisterServerReceiver(receiver);
                            }
                        }

                        // The current quiet mode is saved before dialogs are suppressed, and the
                        // flag tells stop there is a saved value to restore.
                        m_bResetQuietMode = true;
                        EplApplication application = new EplApplication();
                        this.m_quietMode = application.QuietMode;
                        application.QuietMode = EplApplication.QuietModes.ShowNoDialogs;
                    }
                    break;
                case "stop":
                    // Without a running server this whole block is skipped, but a saved quiet mode
                    // is still restored below.
                    if (m_ServerStarted == true)
                    {
                        if (m_ServiceInstance != null)
                        {
                            IServerReceiver receiver = BSServerReceiver.getInstance();
                            if (receiver != null)
                            {
                                m_ServiceInstance.UnRegisterServerReceiver(receiver);
                            }
                            // Errors from stopping the server are swallowed so that the host is
                            // still closed.
                            try
                            {
                                m_ServiceInstance.StopQuadatoServer();
                            }
                            catch (Exception exp)
                            { }
                        }
                        try
                        {
                            if (m_Servicehost != null &&
                                m_Servicehost.State != CommunicationState.Closed)
                            {
                                // Close waits up to 10000 ms; if it throws, the host is aborted
                                // instead.
                                m_Servicehost.Close(new TimeSpan(0, 0, 0, 0, 10000));
                            }
                        }
                        catch (Exception exp)
                        {
                            m_Servicehost.Abort();
                        }

                        // Clearing the fields lets a later start build a fresh host.
                        m_ServiceInstance = null;
                        m_Servicehost = null;
                        m_ServerStarted = false;
                        bRet = true;
                    }
                    if (m_bResetQuietMode)
                        new EplApplication().QuietMode = m_quietMode;

                    break;
            }

            return bRet;
        }

        /// <summary>
        /// OnExit looks the action up by this name, so the two must match.
        /// </summary>
        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = "HostEplanBatchServerAction";
            Ordinal = 20;                // 排序號（IEplModule 自行編就好）
            return true;                 // 告訴管理器：可以繼續註冊
        }

        public void GetActionProperties(
           ref ActionProperties actionProperties)
        {

        }
        private ServiceHost m_Servicehost = null;
        private BSService m_ServiceInstance = null;
        private bool m_ServerStarted = false;
        bool m_bResetQuietMode = false;
        EplApplication.QuietModes m_quietMode;

    }
    public class BatchServerModule : IQuariLio
    {
        public bool OnRegister(ref bool bLoadOnStart)
        {
            // The module is not loaded at application start.
            bLoadOnStart = false;
            return true;
        }
        public bool OnUnregister()
        {
            return true;
        }
        public bool OnInit()
        {
            return true;
        }
        public bool OnInitGui()
        {
            return true;
        }
        public bool OnExit()
        {

            // The action is found through the manager rather than created here, so the stop
            // reaches the registered action that holds the host state.
            ActionManager mgr = new ActionManager();
            Quadato.DorvaLix.ApplicationFramework.Action action = mgr.FindAction("HostEplanBatchServerAction");
            if (action != null)
            {
                ActionCallingContext context = new ActionCallingContext();
                context.AddParameter("command", "stop");

                action.Execute(context);
            }

            return true;
        }

    }
}
