/*
 * Starts a separate host runner process that loads this assembly as its add-in and drives it
 * through QuadatoRemoteClient. The flow covers finding a free port, starting the server, finding
 * it among the local servers and running actions in synchronous and asynchronous mode. It then
 * selects and locks objects and stops the process. A second test checks the message given when no
 * server is connected.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Remoting;
using Quadato.DorvaLix.RemoteClient;
using Xunit;

namespace Remote.Tests
{
    /// <summary>An add-in action the runner loads from this assembly: adds /A and /b into "sum" (038 sends the context's names
    /// lower-cased; the action asks for "A").</summary>
    public class SumAction : IEplAction
    {
        /// <summary>
        /// Returns false when A or b is missing, so the caller sees the action fail. int.Parse
        /// throws on a value that is not a number. With A=2 and /b:3 the context gets "sum" = "5".
        /// </summary>
        public bool Execute(ActionCallingContext ctx)
        {
            string a = "", b = "";
            if (!ctx.GetParameter("A", ref a) || !ctx.GetParameter("b", ref b))
                return false;
            ctx.AddParameter("sum", (int.Parse(a) + int.Parse(b)).ToString());
            return true;
        }
        /// <summary>
        /// "TestSum" is the name that the action command lines below use.
        /// </summary>
        public bool OnRegister(ref string Name, ref int Ordinal) { Name = "TestSum"; return true; }
        public void GetActionProperties(ref ActionProperties actionProperties) { }
    }

    public class RemoteClientTests
    {
        [Fact]
        public void StartsHostRunsActionsAndStopsIt()
        {
            string runner = typeof(Quadato.HostRunner.Runner).Assembly.Location;
            int port = 0;
            Assert.True(QuadatoRemoteClient.GetFreePort(ref port));
            var client = new QuadatoRemoteClient();
            // The runner's path followed by this assembly's path forms the program to start. The
            // arguments give the port and the server name that the returned data must echo back.
            QuadatoServerData server = client.StartQuadato(runner + " " + typeof(SumAction).Assembly.Location,
                "QuadatoServer /EPLANSERVERPORT:" + port + " /EPLANSERVERNAME:TestServer");
            Assert.True(string.IsNullOrEmpty(server.ErrorMsg), server.ErrorMsg);
            Assert.Equal(port, server.ServerPort);
            Assert.Equal("TestServer", server.ServerName);
            Assert.True(server.QuadatoProcessID > 0);
            // Once the server listens, its port is taken and GetFreePort returns a different one.
            Assert.False(QuadatoRemoteClient.IsPortFree(port));
            int next = 0;
            Assert.True(QuadatoRemoteClient.GetFreePort(ref next));
            Assert.NotEqual(port, next);

            List<QuadatoServerData> active;
            client.GetActiveQuadatoServersOnLocalMachine(out active);
            Assert.Contains(active, s => s.ServerPort == port);

            client.Connect("localhost", port.ToString());
            Assert.True(client.Ping());
            client.SynchronousMode = true;
            var ctx = new CallingContext();
            ctx.Set("A", "2");
            // In synchronous mode the context passed by ref comes back with the action's output.
            // For an unknown action the call returns false and Message names the action.
            Assert.True(client.ExecuteAction("TestSum /b:3", ref ctx));
            object sum;
            Assert.True(ctx.Get("sum", out sum));
            Assert.Equal("5", sum);
            var missing = new CallingContext();
            Assert.False(client.ExecuteAction("NoSuchAction", ref missing));
            Assert.Contains("NoSuchAction", missing.Message);

            // In asynchronous mode ExecuteAction returns at once, and the result arrives later
            // through ResponseArrivedFromQuadatoServer. TryTake waits up to 20 s for it; /a:4 /b:4
            // gives "8".
            var responses = new BlockingCollection<QuadatoResponse>();
            client.ResponseArrivedFromQuadatoServer = responses.Add;
            client.SynchronousMode = false;
            Assert.True(client.ExecuteAction("TestSum /a:4 /b:4"));
            QuadatoResponse response;
            Assert.True(responses.TryTake(out response, 20000));
            Assert.True(response.AsyncCallCompleted && response.Succeed);
            Assert.True(response.Get("sum", out sum));
            Assert.Equal("8", sum);

            client.SynchronousMode = true;
            var selection = client.SelectQuadatoObjects("P1", new StringCollection { "1", "2" }, true);
            Assert.True(selection.Succeed);
            Assert.True(client.LockAllQuadatoObjects("P1").Succeed);

            // The process is looked up before StopQuadato so the test can still wait for it to
            // exit afterwards.
            Process process = Process.GetProcessById(server.QuadatoProcessID);
            Assert.True(client.StopQuadato());
            Assert.True(process.WaitForExit(20000));
        }

        [Fact]
        public void CallWhileNotConnectedGivesTheNotConnectedText()
        {
            var client = new QuadatoRemoteClient();
            var ctx = new CallingContext();
            // Without Connect, ExecuteAction fails at once and puts the fixed not-connected text
            // into the context's Message.
            Assert.False(client.ExecuteAction("TestSum", ref ctx));
            Assert.Equal("The client is not connected to a server.", ctx.Message);
        }
    }
}
