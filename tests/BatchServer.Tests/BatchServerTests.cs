/*
 * Tests the batch-server pieces one by one. BSJobAccess is tested reading and writing job
 * parameters, and BSCommon recognising queue names. BSClient is tested against a real
 * BatchDispatcher whose queues live under a temp root set through MESSAGEQUEUE_ROOT. The client
 * tests use the shared BSClient instance. Each one uses its own queue name and in finally calls
 * Deinit and stops its dispatcher, so a failing assert does not leave the client connected for the
 * next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Threading;
using Quadato.BatchServer;
using Quadato.BatchServer.Client;
using Quadato.BatchServer.Common;
using Xunit;

namespace BatchServer.Tests
{
  public class BSJobAccessTests
  {
    [Fact]
    public void ReadsTheJobsParameters()
    {
      // "User" and "UserName" are joined by a space into UserDisplayName. ProjectOpenMode "2"
      // reads as Exclusive. A SelectionFilter that is missing reads as "", and a CompleteProject
      // that is missing reads as true.
      BSJob job = new BSJob();
      job.Parameters.Add(new ParamValuePair { Parameter = "User", Value = "jdoe" });
      job.Parameters.Add(new ParamValuePair { Parameter = "UserName", Value = "John Doe" });
      job.Parameters.Add(new ParamValuePair { Parameter = "ProjectName", Value = @"C:\Projects\Plant.elk" });
      job.Parameters.Add(new ParamValuePair { Parameter = "ProjectOpenMode", Value = "2" });
      BSJobAccess access = new BSJobAccess(job);

      Assert.Equal("jdoe John Doe", access.UserDisplayName);
      Assert.Equal(@"C:\Projects\Plant.elk", access.ProjectName);
      Assert.Equal(BSJobProjectOpenMode.Exclusive, access.ProjectOpenMode);
      Assert.Equal("", access.SelectionFilter);
      Assert.True(access.CompleteProject);
      // The setter writes into the job's parameters, so a fresh BSJobAccess over the same job
      // reads false.
      access.CompleteProject = false;
      Assert.False(new BSJobAccess(job).CompleteProject);
    }
  }

  public class BSCommonTests
  {
    [Fact]
    public void RecognisesTheThreeQueuesOfABatchServer()
    {
      // Starts as "x" to show that the out name is overwritten. It takes the part before the
      // underscore, or "" when the suffix is unknown. The suffix match ignores case.
      string name = "x";
      Assert.True(BSCommon.IstQuadatoBSQueue("bs1_eplanjobqueue", ref name));
      Assert.Equal("bs1", name);
      Assert.True(BSCommon.IstQuadatoBSQueue("bs1_EplanResponseQueue", ref name));
      Assert.False(BSCommon.IstQuadatoBSQueue("bs1_eplanotherqueue", ref name));
      Assert.Equal("", name);
      Assert.Equal(BSCommon.QueueType.Command, BSCommon.GetQueueType(new MessageQueue("M\\bs1_eplancommandqueue")));
    }
  }

  public class BSClientTests : IClientReceiver
  {
    static readonly string Root = Path.Combine(Path.GetTempPath(), "bsqueues-" + Guid.NewGuid().ToString("N"));
    readonly List<BSResponse> m_Responses = new List<BSResponse>();
    readonly List<BSServerResponse> m_ServerResponses = new List<BSServerResponse>();

    public BSClientTests()
    {
      Environment.SetEnvironmentVariable("MESSAGEQUEUE_ROOT", Root);
    }

    void IClientReceiver.ReceiveResponse(BSResponse response) { lock (m_Responses) m_Responses.Add(response); }
    /// <summary>
    /// Both lists are guarded by the one lock on m_Responses, which the assertions below take as
    /// well.
    /// </summary>
    void IClientReceiver.ReceiveServerResponse(BSServerResponse response) { lock (m_Responses) m_ServerResponses.Add(response); }

    /// <summary>
    /// Only the major number is set, since Init compares major versions. The client's own major is
    /// accepted, and 99 is refused.
    /// </summary>
    static QuadatoBatchServerVersion Version(int major)
    {
      return new QuadatoBatchServerVersion(major, 0, 0, 0, "");
    }

    static void WaitFor(Func<bool> condition)
    {
      for (int i = 0; i < 200 && !condition(); i++)
        Thread.Sleep(50);
      Assert.True(condition());
    }

    [Fact]
    public void SendsAJobAndForwardsItsResponses()
    {
      // "2.9" is the version the dispatcher reports back, checked as QuadatoServerVersion.
      BatchDispatcher.Dispatcher dispatcher = new BatchDispatcher.Dispatcher("M", "bs1", Version(typeof(BSClient).Assembly.GetName().Version.Major), "2.9");
      dispatcher.Start();
      try
      {
        BSClient.Instance.RegisterClientReceiver(this);
        Assert.True(BSClient.Instance.Init("M", "bs1"));
        BSJob job = new BSJob();
        new BSJobAccess(job).Name = "Backup";
        BSClient.Instance.SendJob(job);

        WaitFor(() => { lock (m_Responses) return m_Responses.Any(r => r.ID == job.ID && r.State == BSJobState.Processed); });
        lock (m_Responses)
        {
          Assert.Equal("Backup", new BSJobAccess(m_Responses.Last(r => r.ID == job.ID)).Name);
          Assert.Contains(m_ServerResponses, r => r.BatchServerState == BSBatchServerState.Ready && r.QuadatoServerVersion == "2.9");
        }
        // A Remove command makes the job vanish from GetAllResponses, which may hold null entries;
        // hence the null check.
        BSClient.Instance.SendCommand(new BSCommand(BSCommandType.Remove, job.ID));
        WaitFor(() => !BSClient.Instance.GetAllResponses().Any(r => r != null && r.ID == job.ID));
      }
      finally
      {
        BSClient.Instance.UnRegisterClientReceiver(this);
        BSClient.Instance.Deinit();
        dispatcher.Stop();
      }
    }

    [Fact]
    public void ListsTheQueuedResponsesAndCommandsWithoutEmptyEntries()
    {
      BatchDispatcher.Dispatcher dispatcher = new BatchDispatcher.Dispatcher("M", "bs3", Version(typeof(BSClient).Assembly.GetName().Version.Major), "2.9");
      dispatcher.Start();
      try
      {
        Assert.True(BSClient.Instance.Init("M", "bs3"));
        BSJob job = new BSJob();
        BSClient.Instance.SendJob(job);
        BSResponse[] responses = null;
        // The lambda keeps the last array it fetched, so the null check runs on the same list that
        // contained the job.
        WaitFor(() => (responses = BSClient.Instance.GetAllResponses()).Any(r => r != null && r.ID == job.ID));
        Assert.DoesNotContain(null, responses);

        // The dispatcher is stopped first so that the commands stay queued. Of a date-time command
        // and a Stop command, GetAllCommands lists only the Stop.
        dispatcher.Stop();
        BSClient.Instance.SendCommand(new BSDateTimeCommand(job.ID));
        BSClient.Instance.SendCommand(new BSCommand(BSCommandType.Stop, job.ID));
        Assert.Equal(BSCommandType.Stop, Assert.Single(BSClient.Instance.GetAllCommands()).CommandType);
      }
      finally
      {
        BSClient.Instance.Deinit();
        dispatcher.Stop();
      }
    }

    [Fact]
    public void InitRefusesAServerOfAnotherMajorVersionOrWithoutQueues()
    {
      BatchDispatcher.Dispatcher dispatcher = new BatchDispatcher.Dispatcher("M", "bs2", Version(99), "2.9");
      dispatcher.Start();
      try
      {
        // A server of another major version is refused with "not compatible". A queue name without
        // queues throws too, and after a failed Init, SendJob throws.
        Assert.Contains("not compatible", Assert.Throws<BSClientException>(() => BSClient.Instance.Init("M", "bs2")).Message);
        Assert.Throws<BSClientException>(() => BSClient.Instance.Init("M", "none"));
        Assert.Throws<BSClientException>(() => BSClient.Instance.SendJob(new BSJob()));
      }
      finally
      {
        dispatcher.Stop();
      }
    }
  }
}
