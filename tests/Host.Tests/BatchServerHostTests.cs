/*
 * Starts the batch server through the host action in a Runner, then uses it as a client over a
 * duplex net.tcp channel. Jobs go out through IQuadatoBatchService, and their state reports come
 * back through the Dispatcher callback, which queues responses and stop calls so the test thread
 * can wait for each with a 20-second timeout. EchoAction, registered as TestEcho, succeeds only
 * when the job carries ProjectName "P1". After a shutdown and a stop command, a second start on
 * the same port must again process jobs.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.ServiceModel;
using Quadato.BatchServer;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.System;
using Quadato.HostRunner;
using Quadato.IxmeZo.BatchServerHost;
using Xunit;

namespace Host.Tests
{
    public class BatchServerHostTests
    {
        class Dispatcher : IBatchServerCallBack
        {
            /// <summary>
            /// Callbacks arrive on service threads; BlockingCollection lets TryTake block until an
            /// item arrives or the timeout ends.
            /// </summary>
            public readonly BlockingCollection<BSResponse> Responses = new BlockingCollection<BSResponse>();
            public readonly BlockingCollection<string> Stops = new BlockingCollection<string>();
            public void SendResponse(BSResponse response) { Responses.Add(response); }
            public void SendQuadatoState(BSServerState state) { }
            public void StopQuadatoServer() { Stops.Add("stop"); }
        }

        class EchoAction : IEplAction
        {
            /// <summary>
            /// Returns true only when ProjectName is present and equals "P1", so a Processed state
            /// shows that the job's parameters reached the action.
            /// </summary>
            public bool Execute(ActionCallingContext ctx) { string v = ""; return ctx.GetParameter("ProjectName", ref v) && v == "P1"; }
            public bool OnRegister(ref string Name, ref int Ordinal) { Name = "TestEcho"; return true; }
            public void GetActionProperties(ref ActionProperties actionProperties) { }
        }

        [Fact]
        public void RunnerStartsServerThatAnswersAJobAndStopsAndARestartTakesJobsAfterAShutdown()
        {
            var output = new StringWriter();
            var runner = new Runner(output);
            runner.Load(typeof(BSServerReceiver).Assembly.Location);
            runner.Init();
            ActionManager.Register("TestEcho", new EchoAction());
            // Picks a random port from 52000 to 52999.
            int port = 52000 + new Random().Next(1000);

            Assert.True(runner.Run("HostEplanBatchServerAction /command:start /port:" + port));
            Assert.False(runner.Run("HostEplanBatchServerAction /command:start /port:" + port));   // a second start binds nothing
            // Starting puts the application in quiet mode ShowNoDialogs, and the stop command sets
            // it back to None.
            Assert.Equal(EplApplication.QuietModes.ShowNoDialogs, new EplApplication().QuietMode);

            var dispatcher = new Dispatcher();
            // The InstanceContext carries the dispatcher, so the server's callbacks land in its
            // collections.
            var factory = new DuplexChannelFactory<IQuadatoBatchService>(new InstanceContext(dispatcher), new NetTcpBinding(),
                new EndpointAddress("net.tcp://localhost:" + port + "/IEplanBatchService"));
            IQuadatoBatchService service = factory.CreateChannel();
            Assert.True(service.Connect());
            service.SendJobFileServerPath("/tmp/jobs");
            Assert.Equal(typeof(BSServerReceiver).Assembly.GetName().Version.ToString(), service.GetVersion());

            var job = new BSJobAccess { Name = "TestEcho", ProjectName = "P1" };
            service.SendJob(job.Job);
            BSResponse first, last;
            // Each job gives two responses, Executing and then Processed, and the last one carries
            // the job's ID.
            Assert.True(dispatcher.Responses.TryTake(out first, 20000));
            Assert.True(dispatcher.Responses.TryTake(out last, 20000));
            Assert.Equal(BSJobState.Executing, first.State);
            Assert.Equal(BSJobState.Processed, last.State);
            Assert.Equal(job.ID, last.ID);
            Assert.Equal("/tmp/jobs", BSServerReceiver.getInstance().JobFileServerPath);

            // A job naming an unregistered action still gives two responses, the last one Failed
            // with the action name in its message.
            service.SendJob(new BSJobAccess { Name = "NoSuchAction" }.Job);
            Assert.True(dispatcher.Responses.TryTake(out first, 20000));
            Assert.True(dispatcher.Responses.TryTake(out last, 20000));
            Assert.Equal(BSJobState.Failed, last.State);
            Assert.Contains("NoSuchAction", last.ResponseMessage);

            service.ServerShutdown();
            Assert.Equal(BSServerState.Ready, service.GetStatus());
            // The stop command must reach the client as a StopQuadatoServer callback.
            Assert.True(runner.Run("HostEplanBatchServerAction /command:stop"));
            Assert.True(dispatcher.Stops.TryTake(out _, 20000));
            Assert.Equal(EplApplication.QuietModes.None, new EplApplication().QuietMode);
            Assert.False(runner.Run("HostEplanBatchServerAction"));        // no command: nothing to do
            Assert.True(runner.Run("HostEplanBatchServerAction /command:start /port:" + port));
            // A new channel from the same factory connects to the restarted server and gets the
            // job processed.
            service = factory.CreateChannel();
            Assert.True(service.Connect());
            service.SendJob(job.Job);
            Assert.True(dispatcher.Responses.TryTake(out first, 20000));
            Assert.True(dispatcher.Responses.TryTake(out last, 20000));
            Assert.Equal(BSJobState.Processed, last.State);
            Assert.Contains("HostEplanBatchServerAction -> True", output.ToString());
            factory.Abort();
            runner.Exit();
        }
    }
}
