// Host stand-in (not the real platform): the host's message list with bookmarks, the trace and the other assertion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Quadato.DorvaLix.Base
{
    public partial class BaseException
    {
        /// <summary>A bookmark in the host's message list: messages fixed later come after it.</summary>
        public int GetBookmarkID()
        {
            lock (SysMessagesCollection.s_messages)
                return SysMessagesCollection.s_messages.Count;
        }
    }

    /// <summary>The messages of at least the given level fixed after a bookmark (the stand-in's own actions add theirs).</summary>
    public partial class SysMessagesCollection
    {
        internal static readonly List<BaseException> s_messages = new List<BaseException>();
        private readonly List<BaseException> m_messages;

        internal static void Add(BaseException message)
        {
            lock (s_messages)
                s_messages.Add(message);
        }

        public SysMessagesCollection(int nBookmarkId, MessageLevel level)
        {
            lock (s_messages)
                m_messages = s_messages.Skip(nBookmarkId).Where(m => m.MessageLevel >= level).ToList();
        }

        public int Count { get { return m_messages.Count; } }

        public SysMessagesEnumerator GetSysMsgEnumerator() { return new SysMessagesEnumerator(m_messages); }
    }

    public partial class SysMessagesEnumerator : IEnumerator
    {
        private readonly IEnumerator m_inner;

        internal SysMessagesEnumerator(List<BaseException> messages) { m_inner = messages.GetEnumerator(); }

        public object Current { get { return m_inner.Current; } }
        public bool MoveNext() { return m_inner.MoveNext(); }
        public void Reset() { m_inner.Reset(); }
    }

    /// <summary>The host's trace (here: the console).</summary>
    public partial class EplTrace
    {
        public void Trace(string strMessage)
        {
            Console.WriteLine("[Trace] " + strMessage);
        }
    }
}

namespace Quadato.JalteviaApi.Base
{
    /// <summary>The assertion of the host's lower API layer; a failed one is written to the console.</summary>
    public partial class JalteviaAssert
    {
        public void Assert(bool bCondition, string strMessage)
        {
            new Quadato.DorvaLix.Base.EplAssert().Assert(bCondition, strMessage);
        }
    }
}

namespace Quadato.DorvaLix.AF { internal class Namespace006 { } }
