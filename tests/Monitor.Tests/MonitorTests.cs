/*
 * Tests the multi-user monitor and the script synchronizer over WCF net.tcp on loopback. One test
 * round-trips the system-info object, one runs the Windows service hosting both endpoints on ports
 * 8731 and 8732, and the rest use bare ServiceHosts on ports 8741 to 8743. Callbacks arrive on WCF
 * threads, so receivers record them in a locked list and the tests poll it with Until. Each host
 * is aborted in a finally block so its port is freed for the next test.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.Threading;
using MultiuserMonitorServerHost;
using Quadato.MiveVio.EMultiuserMonitor;
using Quadato.MiveVio.MultiuserMonitorClient;
using Quadato.MiveVio.MultiuserMonitorService;
using Quadato.MiveVio.ScriptSynchronizer;
using Xunit;

public class MonitorTests
{
    /// <summary>
    /// Calls the protected OnStart and OnStop so the service can run inside the test process.
    /// </summary>
    class Service : EplanMultiuserMonitorWindowsService
    {
        public void Start() { OnStart(new string[0]); }
        public void Stop() { OnStop(); }
    }

    /// <summary>
    /// Records monitor states by user name, the shutdown notice and synchronizer messages in one
    /// list. Has waits for an entry through Until.
    /// </summary>
    class Receiver : IMultiuserMonitorReceive, IScriptSynchronizerCallback
    {
        public List<string> Got = new List<string>();
        public void receive(QuadatoSystemInfo info) { lock (Got) Got.Add(info.Parameters["Name"]); }
        public void setServerShutDown() { lock (Got) Got.Add("shutdown"); }
        public void ReceiveFromServer(string info) { lock (Got) Got.Add(info); }
        public bool Has(string s) { return Until(() => { lock (Got) return Got.Contains(s); }); }
    }

    /// <summary>
    /// Turns monitor callbacks into entries in its own Receiver. A disconnect notice is stored as
    /// "gone " followed by the user's name.
    /// </summary>
    class ActiveClient : IWCFMultiUserMonitorCallback
    {
        public Receiver Got = new Receiver();
        public void disconnectServer() { }
        public void disconnectClient(QuadatoSystemInfo sysInfo) { Got.ReceiveFromServer("gone " + sysInfo.Parameters["Name"]); }
        public void sendToClient(QuadatoSystemInfo info) { Got.receive(info); }
        public void getClientStatus() { }
        public void checkClientStatus() { }
    }

    /// <summary>
    /// Polls up to 100 times with 50 ms pauses, about 5 s, then checks once more. A timeout returns
    /// false and fails the assertion instead of hanging the test.
    /// </summary>
    static bool Until(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
        return done();
    }

    static QuadatoSystemInfoAccess UserState()
    {
        // A fixed login state with one working project at 40 percent and two open projects. The
        // second open project has an empty area.
        var user = new QuadatoSystemInfoAccess { Name = "Ann", Email = "ann@x", ProcessId = 42, HostName = "pc1", StartReceive = true, OperationType = InfoType.Login };
        user.updateWorkingProject(new CollectedWorkingProjectInfo("P1", @"C:\p\P1", "Export", 40, "Area"));
        user.addProject(new CollectedOpenProjectInfo("P1", @"C:\p\P1", "Area"));
        user.addProject(new CollectedOpenProjectInfo("P2", @"C:\p\P2", ""));
        return user;
    }

    [Fact]
    public void SystemInfoRoundTrip()
    {
        var back = new QuadatoSystemInfoAccess();
        // ConvertTo and ConvertFrom together must keep every field. ProcessId comes back as a
        // long, which is why the expected value is 42L.
        back.ConvertFrom(UserState().ConvertTo());
        Assert.Equal(new object[] { "Ann", "ann@x", 42L, "pc1", true, InfoType.Login }, new object[] { back.Name, back.Email, back.ProcessId, back.HostName, back.StartReceive, back.OperationType });
        Assert.Equal(new object[] { "P1", @"C:\p\P1", "Export", 40, "Area" }, new object[] { back.WorkingProjectInfo.ProjectName, back.WorkingProjectInfo.ProjectPath, back.WorkingProjectInfo.WhatIsDone, back.WorkingProjectInfo.Percent, back.WorkingProjectInfo.EditingArea });
        Assert.Equal(new[] { "P1", "P2" }, back.OpenedProjects.ConvertAll(p => p.ProjectName));
        // After reset, OpenedProjects is null, not an empty list.
        back.reset();
        Assert.Null(back.OpenedProjects);
    }

    [Fact]
    public void ServiceRelaysAndStops()
    {
        var service = new Service();
        // Starting the service opens both the monitor endpoint on 8731 and the synchronizer
        // endpoint on 8732. The finally block stops it even when an assertion fails earlier.
        service.Start();
        try
        {
            // monitor: 008's receiver registers, an active client sends its state
            var receiver = new Receiver();
            // The receiver registers with the singleton for port 8731. The active client then
            // connects, pings and sends its state, which reaches the receiver under the user's
            // name.
            MultiuserMonitorReceiveSingleton.getInstance().registerReceiver(receiver, "127.0.0.1", "8731");
            var active = new DuplexChannelFactory<IWCFMultiUserMonitor>(new InstanceContext(new ActiveClient()), new NetTcpBinding(),
                new EndpointAddress("net.tcp://127.0.0.1:8731/IWCFMultiUserMonitor")).CreateChannel();
            active.connectClient();
            active.ping();
            active.sendToServer(UserState().ConvertTo());
            Assert.True(receiver.Has("Ann"));

            // script synchronizer: two scripts meet at position 1
            var script = Client.Instance;
            script.Connect("127.0.0.1", "8732");
            var other = new Receiver();
            var otherProxy = new DuplexChannelFactory<IScriptSynchronizer>(new InstanceContext(other), new NetTcpBinding(),
                new EndpointAddress("net.tcp://127.0.0.1:8732/IScriptSynchronizer")).CreateChannel();
            Assert.True(otherProxy.ConnectClient()); Assert.True(script.IsConnected()); Assert.True(script.Ping());
            // The script waits at the pair (1,1) until the second client sends the same pair. Both
            // are then released: the other client is told "PosReached:1" and the script stops
            // waiting.
            script.WaitForOthers(1, 1);
            Assert.True(script.IsWaiting());
            otherProxy.SendToServer("WaitForOthers:1,1");
            Assert.True(other.Has("PosReached:1"));
            Assert.True(Until(() => !script.IsWaiting()));

            // Stopping the service tells the monitor receiver "shutdown" and the synchronizer
            // client "ServerStopped". The script client drops its connection, so a later
            // SendToServer returns "-1".
            service.Stop();
            Assert.True(receiver.Has("shutdown") && other.Has("ServerStopped"));
            Assert.True(MultiuserMonitorReceiveSingleton.getInstance().getServerIsShutDown());
            Assert.True(Until(() => !script.IsConnected()));
            Assert.Equal("-1", script.SendToServer("WaitForOthers:2,2"));
        }
        finally
        {
            service.Stop();
        }
    }

    /// <summary>
    /// Adds the endpoint and opens the host only while the host is still in the Created state. A
    /// second call for the same host therefore just creates another duplex channel to the open
    /// host.
    /// </summary>
    static T Open<T>(ServiceHost host, string address, object callback)
    {
        if (host.State == CommunicationState.Created) { host.AddServiceEndpoint(typeof(T), new NetTcpBinding(), address); host.Open(); }
        return new DuplexChannelFactory<T>(new InstanceContext(callback), new NetTcpBinding(), new EndpointAddress(address)).CreateChannel();
    }

    [Fact]
    public void ScriptWaitsForRegisterAndForReachedPosition()
    {
        var host = new ServiceHost(new ScriptSynchronizerService());
        try
        {
            Receiver a = new Receiver(), b = new Receiver();
            var pa = Open<IScriptSynchronizer>(host, "net.tcp://127.0.0.1:8742/IScriptSynchronizer", a);
            pa.ConnectClient();
            // With only one client connected, WaitForOthers gets no answer within 300 ms.
            // Connecting a second client releases the first with "PosReached:0".
            pa.SendToServer("WaitForOthers:0,0");
            Thread.Sleep(300);
            Assert.Empty(a.Got);
            var pb = Open<IScriptSynchronizer>(host, "net.tcp://127.0.0.1:8742/IScriptSynchronizer", b);
            pb.ConnectClient();
            Assert.True(a.Has("PosReached:0"));
            // With the pairs 3,5 and 4,2, client a is told "PosReached:2" and client b gets no
            // "PosReached:5". The absence is checked at once, without waiting.
            pb.SendToServer("WaitForOthers:3,5");
            pa.SendToServer("WaitForOthers:4,2");
            Assert.True(a.Has("PosReached:2"));
            Assert.DoesNotContain("PosReached:5", b.Got);
        }
        finally { host.Abort(); }
    }

    [Fact]
    public void LateReceiverGetsStatesAndDisconnects()
    {
        var host = new ServiceHost(new WCFMultiUserMonitorService());
        try
        {
            ActiveClient sender = new ActiveClient(), late = new ActiveClient();
            var ps = Open<IWCFMultiUserMonitor>(host, "net.tcp://127.0.0.1:8741/IWCFMultiUserMonitor", sender);
            ps.connectClient();
            ps.sendToServer(UserState().ConvertTo());
            var pl = Open<IWCFMultiUserMonitor>(host, "net.tcp://127.0.0.1:8741/IWCFMultiUserMonitor", late);
            // A passive client that starts receiving after the state was sent still gets that
            // state. It later gets the sender's disconnect notice.
            pl.connectPassiveClient();
            pl.startReceive();
            Assert.True(late.Got.Has("Ann"));
            ps.disconnectClient();
            Assert.True(late.Got.Has("gone Ann"));
        }
        finally { host.Abort(); }
    }

    /// <summary>
    /// Single instance mode is needed because the ServiceHost is built from an existing object.
    /// This server answers every ConnectClient with false.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class RefusingServer : IScriptSynchronizer
    {
        public bool ConnectClient() { return false; }
        public void DisconnectClient() { }
        public string SendToServer(string info) { return "0"; }
        public bool Ping() { return true; }
    }

    /// <summary>
    /// True while an established TCP connection to the given remote port exists on the machine.
    /// </summary>
    static bool SocketOpenTo(int port)
    {
        return Array.Exists(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(), c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established);
    }

    [Fact]
    public void ScriptClientClosesTheChannelOfARefusedConnect()
    {
        var host = new ServiceHost(new RefusingServer());
        try
        {
            host.AddServiceEndpoint(typeof(IScriptSynchronizer), new NetTcpBinding(), "net.tcp://127.0.0.1:8743/IScriptSynchronizer");
            host.Open();
            // A refused connect leaves the client disconnected. Disconnect must still close the
            // channel, so no established connection to 8743 remains afterwards.
            Client.Instance.Connect("127.0.0.1", "8743");
            Assert.False(Client.Instance.IsConnected());
            Client.Instance.Disconnect();
            Assert.True(Until(() => !SocketOpenTo(8743)));
        }
        finally { host.Abort(); }
    }
}
