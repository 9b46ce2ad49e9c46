// Host stand-in: a text in several languages, the host's trace (part 003; not the real platform).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Quadato.DorvaLix.Base
{
    public partial class MultiLangString
    {
        private readonly Dictionary<string, string> m_texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void AddString(ISOCode language, string strText)
        {
            m_texts[language.GetString()] = strText ?? "";
        }

        public string GetString(ISOCode language)
        {
            string text;
            return m_texts.TryGetValue(language.GetString(), out text) ? text : "";
        }

        /// <summary>All texts as the host writes them: "en_US@text;de_DE@text;".</summary>
        public string GetAsString()
        {
            return string.Concat(m_texts.Select(t => t.Key + "@" + t.Value + ";"));
        }
    }

    /// <summary>The host's trace (here: the console).</summary>
    public partial class EplTrace
    {
        public void Trace(Assembly assembly, string strMessage)
        {
            Console.WriteLine("[Trace " + assembly.GetName().Name + "] " + strMessage);
        }
    }
}
