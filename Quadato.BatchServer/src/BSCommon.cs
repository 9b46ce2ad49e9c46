/*
 * Recognizes batch-server message queues by their fixed name suffixes for job, response and
 * command queues, compared without regard to case. One helper strips the suffix to get the
 * service-name prefix, and the other maps a queue to its QueueType. Both test the suffixes in the
 * same order and stop at the first match.
 */
using System;
using System.Messaging;

namespace Quadato.BatchServer.Common
{
  public class BSCommon
  {
    private static readonly String m_strJobQueueName      = "_eplanjobqueue";
    private static readonly String m_strResponseQueueName = "_eplanresponsequeue";
    private static readonly String m_strCommandQueueName  = "_eplancommandqueue";

    /// <summary>
    /// Undefined (0) is the result whenever no suffix matches.
    /// </summary>
    public enum QueueType
    {
      Undefined = 0,
      Job,
      Response,
      Command
    }

    /// <summary>
    /// Returns true only when the name ends in a known suffix and something comes before it. A name
    /// that is exactly a suffix leaves the out value empty and returns false. Example: a
    /// 20-character name ending in the 14-character job suffix yields its first 6 characters. A
    /// null name throws.
    /// </summary>
    public static Boolean IstQuadatoBSQueue(String strQueueName, ref String strQuadatoQueueServiceName)
    {
      strQuadatoQueueServiceName = "";

      int nLength = 0;
      if (strQueueName.EndsWith(m_strJobQueueName, StringComparison.OrdinalIgnoreCase))
        nLength = m_strJobQueueName.Length;
      else if (strQueueName.EndsWith(m_strResponseQueueName, StringComparison.OrdinalIgnoreCase))
        nLength = m_strResponseQueueName.Length;
      else if (strQueueName.EndsWith(m_strCommandQueueName, StringComparison.OrdinalIgnoreCase))
        nLength = m_strCommandQueueName.Length;

      if (nLength > 0)
        strQuadatoQueueServiceName = strQueueName.Substring(0, strQueueName.Length - nLength);
      
      return (strQuadatoQueueServiceName.Length > 0);
    }

    public static BSCommon.QueueType GetQueueType(MessageQueue queue)
    {
      BSCommon.QueueType eQueueType = BSCommon.QueueType.Undefined;

      if (queue.QueueName.EndsWith(m_strJobQueueName, StringComparison.OrdinalIgnoreCase))
        eQueueType = BSCommon.QueueType.Job;
      else if (queue.QueueName.EndsWith(m_strResponseQueueName, StringComparison.OrdinalIgnoreCase))
        eQueueType = BSCommon.QueueType.Response;
      else if (queue.QueueName.EndsWith(m_strCommandQueueName, StringComparison.OrdinalIgnoreCase))
        eQueueType = BSCommon.QueueType.Command;

      return eQueueType;
    }
  }
}
