// Stand-in for Message Queuing (System.Messaging.MessageQueue), which is not to be had here.
// Queues are folders: <root>\<machine>\<queue>\, one file per message (line 1: correlation id, rest: body XML),
// file name order = queue order. The root folder is the setting MESSAGEQUEUE_ROOT (environment), else a temp folder.
// Transactions are accepted and ignored.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace System.Messaging
{
  public enum MessageQueueTransactionType { None = 0, Automatic = 1, Single = 3 }

  public enum PeekAction { Current = -2147483648, Next = -2147483647 }

  /// <summary>
  /// This stub carries only the text, unlike the real MessageQueueException, which also has a
  /// MessageQueueErrorCode, so callers cannot tell a timeout from other errors by its code.
  /// </summary>
  public class MessageQueueException : Exception
  {
    public MessageQueueException(string message) : base(message) { }
  }

  public class MessagePropertyFilter
  {
    public bool CorrelationId { get; set; } = true;
  }

  public class Cursor
  {
    internal string Position;
    internal bool Closed;

    public void Close() { Closed = true; }
  }

  /// <summary>
  /// Unlike the real MessageQueue, which is a Component and so IDisposable, this stub has no
  /// Dispose and cannot be wrapped in a using block.
  /// </summary>
  public class MessageQueue
  {
    static long s_Sequence;
    int m_Generation;

    public static string RootFolder
    {
      get { return Environment.GetEnvironmentVariable("MESSAGEQUEUE_ROOT") ?? Path.Combine(Path.GetTempPath(), "messagequeues"); }
    }

    public static bool EnableConnectionCache { get; set; }

    /// <summary>
    /// Empty in this stub; the real method clears the connection cache.
    /// </summary>
    public static void ClearConnectionCache() { }

    // path: machine\queue
    public MessageQueue(string path)
    {
      // Only the first and last backslash-separated parts are kept, so ".\private$\orders" maps to
      // the same folder as ".\orders", whereas the real class keeps private and public queues
      // apart.
      string[] parts = path.Split('\\');
      MachineName = parts[0];
      QueueName = parts[parts.Length - 1];
    }

    public static MessageQueue Create(string path)
    {
      MessageQueue queue = new MessageQueue(path);
      // Creating a queue that already exists does not throw here, and the existing folder and its
      // messages are kept; Message Queuing throws a MessageQueueException instead.
      Directory.CreateDirectory(queue.Folder);
      return queue;
    }

    public static MessageQueue[] GetPublicQueues()
    {
      if (!Directory.Exists(RootFolder))
        return new MessageQueue[0];
      return Directory.GetDirectories(RootFolder).SelectMany(machine => Directory.GetDirectories(machine))
        .Select(queue => new MessageQueue(Path.GetFileName(Path.GetDirectoryName(queue)) + "\\" + Path.GetFileName(queue))).ToArray();
    }

    public string MachineName { get; private set; }
    public string QueueName { get; private set; }
    public IMessageFormatter Formatter { get; set; } = new XmlMessageFormatter();
    public MessagePropertyFilter MessageReadPropertyFilter { get; } = new MessagePropertyFilter();

    string Folder { get { return Path.Combine(RootFolder, MachineName, QueueName); } }

    string[] MessageFiles()
    {
      string[] files = Directory.GetFiles(Folder, "*.msg");
      Array.Sort(files, StringComparer.Ordinal);
      return files;
    }

    Message Load(string file)
    {
      string[] content = File.ReadAllText(file).Split(new[] { '\n' }, 2);
      return new Message { Id = Path.GetFileNameWithoutExtension(file), CorrelationId = content[0], BodyXml = content[1], Formatter = Formatter };
    }

    Message TryLoad(string file)
    {
      try { return Load(file); }
      catch (IOException) { return null; }
    }

    public void Send(object obj)
    {
      Send(obj, MessageQueueTransactionType.None);
    }

    public void Send(object obj, MessageQueueTransactionType transactionType)
    {
      Message message = obj as Message ?? new Message(obj);
      (message.Formatter ?? Formatter).Write(message, message.Body);
      string name = DateTime.UtcNow.Ticks.ToString("D20") + "_" + Interlocked.Increment(ref s_Sequence).ToString("D8") + "_" + Guid.NewGuid().ToString("N");
      string tmp = Path.Combine(Folder, name + ".tmp");
      File.WriteAllText(tmp, (message.CorrelationId ?? "") + "\n" + message.BodyXml);
      File.Move(tmp, Path.Combine(Folder, name + ".msg"));
      message.Id = name;
    }

    public Message[] GetAllMessages()
    {
      return MessageFiles().Select(TryLoad).Where(m => m != null).ToArray();
    }

    public Message PeekByCorrelationId(string correlationId)
    {
      Message message = GetAllMessages().FirstOrDefault(m => m.CorrelationId == correlationId);
      if (message == null)
        throw new InvalidOperationException("Message requested was not found in the queue specified.");
      return message;
    }

    public Message ReceiveByCorrelationId(string correlationId)
    {
      return ReceiveById(PeekByCorrelationId(correlationId).Id);
    }

    public Message ReceiveById(string id)
    {
      string file = Path.Combine(Folder, id + ".msg");
      Message message = TryLoad(file);
      if (message == null)
        throw new InvalidOperationException("Message requested was not found in the queue specified.");
      File.Delete(file);
      return message;
    }

    public Message Receive(TimeSpan timeout)
    {
      DateTime end = DateTime.UtcNow + timeout;
      while (true)
      {
        foreach (string file in MessageFiles())
        {
          Message message = TryLoad(file);
          if (message == null)
            continue;
          try { File.Delete(file); }
          catch (IOException) { continue; }
          return message;
        }
        if (DateTime.UtcNow >= end)
          throw new MessageQueueException("Timeout for the requested operation has expired.");
        Thread.Sleep(50);
      }
    }

    public Cursor CreateCursor()
    {
      return new Cursor();
    }

    public IAsyncResult BeginPeek(TimeSpan timeout, Cursor cursor, PeekAction action, object state, AsyncCallback callback)
    {
      int generation = m_Generation;
      DateTime end = DateTime.UtcNow + timeout;
      Task<Message> task = new Task<Message>(_ =>
      {
        while (true)
        {
          if (cursor.Position != null && !File.Exists(Path.Combine(Folder, cursor.Position)))
            throw new MessageQueueException("The cursor's message no longer exists.");
          string file = MessageFiles().FirstOrDefault(f => cursor.Position == null
            || string.CompareOrdinal(Path.GetFileName(f), cursor.Position) >= (action == PeekAction.Next ? 1 : 0));
          Message message = file == null ? null : TryLoad(file);
          if (message != null)
          {
            cursor.Position = Path.GetFileName(file);
            return message;
          }
          if (DateTime.UtcNow >= end)
            throw new MessageQueueException("Timeout for the requested operation has expired.");
          Thread.Sleep(50);
          if (cursor.Closed || generation != m_Generation)
            return null;
        }
      }, state, TaskCreationOptions.LongRunning);
      // A peek dropped by Close() or Cursor.Close() calls nobody back.
      task.ContinueWith(t => { if (t.IsFaulted || t.Result != null) callback(t); });
      task.Start();
      return task;
    }

    public Message EndPeek(IAsyncResult asyncResult)
    {
      Task<Message> task = (Task<Message>)asyncResult;
      if (task.IsFaulted)
        throw task.Exception.InnerException;
      return task.Result;
    }

    public void Close()
    {
      Interlocked.Increment(ref m_Generation);
    }
  }
}
