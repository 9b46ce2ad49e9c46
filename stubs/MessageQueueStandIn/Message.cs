// Stand-in for Message Queuing (System.Messaging.Message, XmlMessageFormatter): a message body written as XML with
// XmlSerializer of its run-time type and read back as the target type whose name matches the root element.
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace System.Messaging
{
  public interface IMessageFormatter
  {
    object Read(Message message);
    void Write(Message message, object obj);
  }

  public class Message
  {
    object m_Body;

    public Message() { }

    public Message(object body) { m_Body = body; }

    /// <summary>
    /// The id is the message file's name without its extension, set on send and on load, not the
    /// GUID-and-number form that Message Queuing assigns.
    /// </summary>
    public string Id { get; internal set; }
    public string CorrelationId { get; set; }
    public IMessageFormatter Formatter { get; set; }
    internal string BodyXml;

    public object Body
    {
      get
      {
        if (m_Body == null && BodyXml != null)
          m_Body = Formatter.Read(this);
        return m_Body;
      }
      set { m_Body = value; }
    }
  }

  public class XmlMessageFormatter : IMessageFormatter
  {
    public XmlMessageFormatter() : this(new Type[0]) { }

    public XmlMessageFormatter(Type[] targetTypes)
    {
      TargetTypes = targetTypes;
    }

    public Type[] TargetTypes { get; set; }

    public void Write(Message message, object obj)
    {
      StringWriter writer = new StringWriter();
      new XmlSerializer(obj.GetType()).Serialize(writer, obj);
      message.BodyXml = writer.ToString();
    }

    public object Read(Message message)
    {
      using (XmlReader reader = XmlReader.Create(new StringReader(message.BodyXml)))
      {
        reader.MoveToContent();
        XmlSerializer serializer = TargetTypes.Select(t => new XmlSerializer(t)).FirstOrDefault(s => s.CanDeserialize(reader));
        if (serializer == null)
          throw new InvalidOperationException("Cannot find a formatter capable of reading this message.");
        return serializer.Deserialize(reader);
      }
    }
  }
}
