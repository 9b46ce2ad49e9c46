/*
 * Exercises the batch-server client dialog code through a real BatchDispatcher on message queues
 * under a per-run temp folder, with the test class itself registered as the IClientReceiver in
 * place of the WPF ClientReceiver. Responses fill m_Data and m_ServerResponses, and the tests poll
 * those with WaitFor. StartServer starts a dispatcher and writes the settings that
 * BSConcreteClient.init reads. Dispose undoes this after each test: it unregisters, calls Deinit
 * on the shared BSClient instance and stops every dispatcher that was started. Each test uses its
 * own queue name, so dispatchers of different tests never share queues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Quadato.BatchServer;
using Quadato.BatchServer.Client;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.HostRunner;
using Quadato.IxmeZo.BSClientGui;
using Quadato.MiveVio.EMultiuserMonitor;
using Xunit;
using Row = Quadato.IxmeZo.BSClientGui.BSClientDialogData.BSClientDialogDataItem;

namespace BSClientGui.Tests
{
  // ClientReceiver holds a WPF popup and does not load under Mono: the tests run what it calls (BSConcreteClient,
  // BSClientDialogData) and start the add-in and its actions through the host runner, where the licence stops them.
  public class BSClientGuiTests : IClientReceiver, IDisposable
  {
    /// <summary>
    /// Static, so all tests of one run share this folder; each test keeps apart by using its own
    /// queue name.
    /// </summary>
    static readonly string Root = Path.Combine(Path.GetTempPath(), "bsclientgui-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The receiver callbacks write to it while a test polls it in WaitFor, so both sides lock it.
    /// </summary>
    readonly BSClientDialogData m_Data = new BSClientDialogData();
    readonly List<BSServerResponse> m_ServerResponses = new List<BSServerResponse>();
    readonly List<BatchDispatcher.Dispatcher> m_Dispatchers = new List<BatchDispatcher.Dispatcher>();

    /// <summary>
    /// Points the queue root and the settings file into Root, then deletes the settings file so
    /// that no test sees settings written by another.
    /// </summary>
    public BSClientGuiTests()
    {
      Environment.SetEnvironmentVariable("MESSAGEQUEUE_ROOT", Path.Combine(Root, "queues"));
      Environment.SetEnvironmentVariable("QUADATO_SETTINGS", Path.Combine(Root, "settings.txt"));
      File.Delete(Settings.FilePath);
    }

    public void Dispose()
    {
      BSClient.Instance.UnRegisterClientReceiver(this);
      BSClient.Instance.Deinit();
      m_Dispatchers.ForEach(d => d.Stop());
    }

    // as ClientReceiver.ReceiveResponse_internal: no state → ignored, Back → row dropped, else row added or changed
    void IClientReceiver.ReceiveResponse(BSResponse response)
    {
      // Handled as ClientReceiver would: a Back response drops the row, a None response is
      // ignored, and any other state adds or updates the row.
      lock (m_Data)
      {
        if (response.State == BSJobState.Back)
          m_Data.Remove(response);
        else if (response.State != BSJobState.None)
          m_Data.AddOrChange(response);
      }
    }

    void IClientReceiver.ReceiveServerResponse(BSServerResponse response) { lock (m_ServerResponses) m_ServerResponses.Add(response); }

    void StartServer(string queue)
    {
      // The server version comes from BSClient's assembly, so the major versions match and Init
      // accepts it. The last argument is the version the server reports, here the concrete
      // client's own, so CalcVersionMatches succeeds with it.
      var dispatcher = new BatchDispatcher.Dispatcher("M", queue, new QuadatoBatchServerVersion(typeof(BSClient).Assembly.GetName().Version),
        typeof(BSConcreteClient).Assembly.GetName().Version.ToString());
      dispatcher.Start();
      m_Dispatchers.Add(dispatcher);
      // These three settings are what init connects with: Active false leaves the client
      // unconnected, and a queue without a dispatcher gives an "invalid" init error.
      Settings settings = new Settings();
      settings.SetBoolSetting("USER.AF.BatchActionManager.Active", true, 0);
      settings.SetStringSetting("USER.Quadato@BSClientLog.Servername", "M", 0);
      settings.SetStringSetting("USER.Quadato@BSClientLog.Queuename", queue, 0);
    }

    /// <summary>
    /// Polls at most 200 times, 50 ms apart, which is about ten seconds. The last assert turns a
    /// timeout into a failure instead of letting the test go on.
    /// </summary>
    static void WaitFor(Func<bool> condition)
    {
      for (int i = 0; i < 200 && !condition(); i++)
        Thread.Sleep(50);
      Assert.True(condition());
    }

    /// <summary>
    /// The default empty project leads to an empty ProjectPath, as the row test shows.
    /// </summary>
    static BSResponse Response(string name, BSJobState state, string project = "")
    {
      var access = new BSJobAccess { Name = name, ProjectName = project, User = "jdoe" };
      return new BSResponse(access.Job) { State = state };
    }

    [Fact]
    public void AddInStopsAtTheLicenceAndAnswersItsActions()
    {
      StartServer("gate");
      var output = new StringWriter();
      var runner = new Runner(output);
      // The same dispatcher and settings are set up as in the other tests, so a client left
      // unconnected below comes from the add-in not starting it.
      runner.Load(typeof(BSClientGuiModule).Assembly.Location);
      // OnInitGui and onMainStart stop under Mono at the first WPF type (the dialogs; ClientReceiver behind the licence)
      Record.Exception(() => runner.Init());
      Assert.Contains("BSClientGuiModule.OnInitGui failed", output.ToString());
      Assert.False(BSClient.Instance.CanSendCommand());  // so no receiver started the client

      // The actions still return true even though GUI init failed.
      Assert.True(runner.Run("ShowWaitingPopupsAction"));
      Assert.True(runner.Run("CanChangeAllJobsAction"));
      Assert.False(BSClient.Instance.CanSendCommand());
    }

    [Fact]
    public void ConcreteClientConnectsFromTheSettingsAndComparesVersions()
    {
      StartServer("conc");
      BSConcreteClient client = BSConcreteClient.getInstance();
      client.init();
      // An empty init error means the client connected.
      Assert.Equal("", client.getinitError());
      Assert.True(BSClient.Instance.CanSendCommand());
      Assert.True(client.CalcVersionMatches(typeof(BSConcreteClient).Assembly.GetName().Version.ToString()));
      Assert.False(client.CalcVersionMatches("0.9"));

      // resetinit drops the connection, and init with Active set to false does not open it again.
      client.resetinit();
      Assert.False(BSClient.Instance.CanSendCommand());
      new Settings().SetBoolSetting("USER.AF.BatchActionManager.Active", false, 0);
      client.init();
      Assert.False(BSClient.Instance.CanSendCommand());
      new Settings().SetBoolSetting("USER.AF.BatchActionManager.Active", true, 0);
      new Settings().SetStringSetting("USER.Quadato@BSClientLog.Queuename", "none", 0);
      client.init();
      Assert.Contains("invalid", client.getinitError());
    }

    [Fact]
    public void SentJobComesBackAsARowOfTheJobList()
    {
      StartServer("jobs");
      BSClient.Instance.RegisterClientReceiver(this);
      BSConcreteClient.getInstance().init();
      // The project path is split at the last folder: "C:\Data\Line1.elk" gives ProjectPath
      // "C:\Data" and ProjectName "Line1", without the extension.
      BSJob job = new BSJobAccess { Name = "Backup", ProjectName = @"C:\Data\Line1.elk" }.Job;
      BSClient.Instance.SendJob(job);

      // The row's state is a string; the test waits for the job's row to reach "Processed".
      WaitFor(() => { lock (m_Data) return m_Data.Collection.Any(r => r.JobData.ID == job.ID && r.JobState == "Processed"); });
      Row row = m_Data.Collection.Single(r => r.JobData.ID == job.ID);
      Assert.Equal("Backup", row.JobTitle);
      Assert.Equal(@"C:\Data", row.ProjectPath);
      Assert.Equal("Line1", row.ProjectName);
      // Times from the job are shown in local time, and a StartAfter that was never set stays
      // DateTime.MinValue.
      Assert.Equal(row.JobData.EndTime.ToLocalTime(), row.EndTime);
      Assert.Equal(DateTime.MinValue, row.StartAfter);
    }

    [Fact]
    public void PauseAndResumeCommandsReachTheServer()
    {
      StartServer("pause");
      BSClient.Instance.RegisterClientReceiver(this);
      // Without an initialized client, the command cannot run.
      Assert.False(new PauseQuadatoServerCommand().CanExecute(null));    // no client yet
      BSConcreteClient.getInstance().init();

      // each command then sets ClientReceiver's flag, which Mono can't load
      Record.Exception(() => new PauseQuadatoServerCommand().Execute(null));
      WaitFor(() => { lock (m_ServerResponses) return m_ServerResponses.Any(r => r.BatchServerState == BSBatchServerState.Paused); });
      Record.Exception(() => new ContinueQuadatoServerCommand().Execute(null));
      // After Continue, the latest server response must be Ready again, not just any earlier one.
      WaitFor(() => { lock (m_ServerResponses) return m_ServerResponses.Last().BatchServerState == BSBatchServerState.Ready; });
    }

    [Fact]
    public void WaitingRowsAreNumberedInQueueOrder()
    {
      // Rows added while waiting are numbered 1, 2, 3 in the order they were added, as strings in
      // OrderNo.
      BSResponse a = Response("a", BSJobState.Waiting), b = Response("b", BSJobState.Waiting), c = Response("c", BSJobState.Waiting);
      m_Data.AddOrChange(a);
      m_Data.AddOrChange(b);
      m_Data.AddOrChange(c);
      Assert.Equal(new[] { "1", "2", "3" }, m_Data.Collection.Select(r => r.OrderNo));

      // b leaves the waiting state, so it gets 0, and c moves up from 3 to 2. The waiting rows
      // stay numbered without gaps.
      b.State = BSJobState.Executing;
      m_Data.AddOrChange(b);
      Assert.Equal(new[] { 1, 0, 2 }, m_Data.Collection.Select(r => r.OrderNumber));
      // Removing a leaves b at 0 and moves c up to 1.
      m_Data.Remove(a.ID);
      Assert.Equal(new[] { 0, 1 }, m_Data.Collection.Select(r => r.OrderNumber));
      m_Data.Collection[0].OrderNumber = 5;              // only a waiting row takes a place
      Assert.Equal(0, m_Data.Collection[0].OrderNumber);
    }

    [Fact]
    public void RowTakesStateTimesAndUserFromTheResponse()
    {
      // A project given without a folder yields an empty ProjectPath and the name as it stands.
      BSResponse response = Response("Export", BSJobState.Failed, "Plant");
      // The user name is written through a BSJobAccess over the response. The row shows the login
      // and the display name joined by a space.
      new BSJobAccess(response).UserName = "John Doe";
      response.StartBeforeSet = true;
      // StartBefore only counts when StartBeforeSet is true. It is given in UTC and compared in
      // local time.
      response.StartBefore = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
      var row = new Row();
      row.fillFromJob(response);

      Assert.Equal("Failed", row.JobState);
      Assert.Equal("jdoe John Doe", row.User);
      Assert.Equal("", row.ProjectPath);
      Assert.Equal("Plant", row.ProjectName);
      Assert.Equal(response.StartBefore.ToLocalTime(), row.StartBefore);
      Assert.Equal(DateTime.MinValue, row.StartTime);
    }

    [Fact]
    public void MonitorProgressStopsAtTheLicenceAndSetsPercentOfMatchingRows()
    {
      Settings settings = new Settings();
      // The monitor is switched on and pointed at port 1 of the local host. After init, progress
      // is not active.
      settings.SetBoolSetting("USER.Quadato@IxmeZo@MultiuserMonitor.Server.Active", true, 0);
      settings.SetStringSetting("USER.Quadato@IxmeZo@MultiuserMonitor.Server.Name", "127.0.0.1", 0);
      settings.SetStringSetting("USER.Quadato@IxmeZo@MultiuserMonitor.Server.Port", "1", 0);
      var receiver = new MUMReceiver();
      receiver.init();
      Assert.False(receiver.ProgressActive());

      BSResponse running = Response("a", BSJobState.Executing, @"D:\P\Line1.elk"), waiting = Response("b", BSJobState.Waiting, @"D:\P\Line1.elk");
      m_Data.AddOrChange(running);
      m_Data.AddOrChange(waiting);
      // The working project's name, folder and user are given in another case than the row's, yet
      // the executing row matches. It takes the 40 percent and is marked AtWork, while the waiting
      // row stays at 0.
      m_Data.SetWorking(new CollectedWorkingProjectInfo("line1", @"d:\p", "", 40, ""), new QuadatoSystemInfoAccess { User = "JDOE" });
      Assert.Equal(new[] { 40, 0 }, m_Data.Collection.Select(r => r.Percent));
      Assert.True(m_Data.Collection[0].AtWork);
    }
  }
}
