// Stand-in for the batch dispatcher: the outside service that owns the three queues of a batch server, posts its
// server-state message, takes jobs and commands from the queues and posts the jobs' responses. No batch host runs the
// jobs here: a waiting job whose start time has come goes Executing, then Processed.
// Start: mono BatchDispatcher.exe <machine> <queue name>   (queue folder: setting MESSAGEQUEUE_ROOT, see MessageQueueStandIn)
using System;
using System.Collections.Generic;
using System.Messaging;
using System.Threading;
using Quadato.BatchServer;

namespace BatchDispatcher
{
  public class Dispatcher
  {
    public const string ServerStateCorrelationId = "3CB49118-CFF4-424D-8248-E9A51FCFEBA9\\1";
    readonly MessageQueue m_JobQueue, m_ResponseQueue, m_CommandQueue;
    readonly BSServerResponse m_ServerState = new BSServerResponse();
    readonly List<BSResponse> m_Jobs = new List<BSResponse>();
    readonly Dictionary<string, string> m_ResponseMessageIds = new Dictionary<string, string>();
    volatile bool m_bStop;
    Thread m_Thread;

    public Dispatcher(string machine, string name, QuadatoBatchServerVersion version, string serverVersion)
    {
      string prefix = machine + "\\" + name + "_eplan";
      m_JobQueue = MessageQueue.Create(prefix + "jobqueue");
      m_ResponseQueue = MessageQueue.Create(prefix + "responsequeue");
      m_CommandQueue = MessageQueue.Create(prefix + "commandqueue");
      m_JobQueue.Formatter = new XmlMessageFormatter(new Type[] { typeof(BSJob) });
      m_ResponseQueue.Formatter = new XmlMessageFormatter(new Type[] { typeof(BSResponse), typeof(BSServerResponse) });
      m_CommandQueue.Formatter = new XmlMessageFormatter(new Type[] { typeof(BSCommand), typeof(BSDateTimeCommand) });
      m_ServerState.BatchServerState = BSBatchServerState.Ready;
      m_ServerState.ServerState = BSServerState.Ready;
      m_ServerState.BatchServerVersion = version;
      m_ServerState.QuadatoServerVersion = serverVersion;
      m_ServerState.JobFileServerPath = "\\\\" + machine + "\\" + name + "_jobfiles";
    }

    public void Start()
    {
      PostServerState();
      m_Thread = new Thread(Run) { IsBackground = true };
      m_Thread.Start();
    }

    public void Stop()
    {
      m_bStop = true;
      m_Thread.Join();
    }

    void Run()
    {
      while (!m_bStop)
      {
        BSJob job = TryReceive(m_JobQueue) as BSJob;
        if (job != null)
        {
          BSResponse response = new BSResponse(job) { State = BSJobState.Waiting };
          m_Jobs.Add(response);
          PostResponse(response);
        }
        BSCommand command = TryReceive(m_CommandQueue) as BSCommand;
        if (command != null)
          Apply(command);
        BSResponse next = m_ServerState.BatchServerState == BSBatchServerState.Paused ? null
          : m_Jobs.Find(r => r.State == BSJobState.Waiting && (!r.StartAfterSet || r.StartAfter <= DateTime.UtcNow));
        if (next != null)
        {
          next.State = BSJobState.Executing;
          next.StartTime = DateTime.UtcNow;
          PostResponse(next);
          next.State = BSJobState.Processed;
          next.EndTime = DateTime.UtcNow;
          PostResponse(next);
        }
      }
    }

    static object TryReceive(MessageQueue queue)
    {
      try
      {
        return queue.Receive(TimeSpan.FromMilliseconds(100)).Body;
      }
      catch (Exception)
      {
        return null;
      }
    }

    void Apply(BSCommand command)
    {
      if (command.CommandType == BSCommandType.Pause || command.CommandType == BSCommandType.Resume)
      {
        m_ServerState.BatchServerState = command.CommandType == BSCommandType.Pause ? BSBatchServerState.Paused : BSBatchServerState.Ready;
        PostServerState();
        return;
      }
      BSResponse response = m_Jobs.Find(r => r.ID == command.CommandForMessageID);
      if (response == null)
        return;
      switch (command.CommandType)
      {
        case BSCommandType.Remove:
        case BSCommandType.Delete:
          m_Jobs.Remove(response);
          DropResponse(response);
          return;
        case BSCommandType.Stop:
          response.State = BSJobState.Stopped;
          break;
        case BSCommandType.Cancel:
          response.State = BSJobState.Canceled;
          break;
        case BSCommandType.Continue:
          response.State = BSJobState.Waiting;
          break;
        case BSCommandType.ResponseReadByOwner:
          response.ReadByOwner = true;
          break;
        case BSCommandType.UpdateDateTime:
          BSDateTimeCommand dateTime = (BSDateTimeCommand)command;
          response.StartAfterSet = dateTime.StartAfterSet;
          response.StartAfter = dateTime.StartAfter;
          response.StartBeforeSet = dateTime.StartBeforeSet;
          response.StartBefore = dateTime.StartBefore;
          break;
      }
      PostResponse(response);
    }

    void PostResponse(BSResponse response)
    {
      DropResponse(response);
      Message message = new Message(response);
      m_ResponseQueue.Send(message);
      m_ResponseMessageIds[response.ID] = message.Id;
    }

    void DropResponse(BSResponse response)
    {
      string id;
      if (m_ResponseMessageIds.TryGetValue(response.ID, out id))
        m_ResponseQueue.ReceiveById(id);
      m_ResponseMessageIds.Remove(response.ID);
    }

    void PostServerState()
    {
      try
      {
        m_ResponseQueue.ReceiveByCorrelationId(ServerStateCorrelationId);
      }
      catch (InvalidOperationException)
      {
      }
      m_ResponseQueue.Send(new Message(m_ServerState) { CorrelationId = ServerStateCorrelationId });
    }

    static void Main(string[] args)
    {
      Version version = typeof(Dispatcher).Assembly.GetName().Version;
      Dispatcher dispatcher = new Dispatcher(args[0], args[1], new QuadatoBatchServerVersion(version), version.ToString());
      dispatcher.Start();
      Console.WriteLine("Dispatcher running for " + args[0] + "\\" + args[1] + "; press Enter to stop.");
      Console.ReadLine();
      dispatcher.Stop();
    }
  }
}
