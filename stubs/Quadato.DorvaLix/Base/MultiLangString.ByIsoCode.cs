// Host stand-in: a text in several languages, the host's trace (part 003; not the real platform).
using System;
using System.Linq;
using System.Reflection;

namespace Quadato.DorvaLix.Base
{
    public partial class MultiLangString
    {
        public void AddString(ISOCode language, string strText)
        {
            InternalString = string.Concat(Texts.Where(t => !string.Equals(t.Key, language.GetString(), StringComparison.OrdinalIgnoreCase))
                .Select(t => t.Key + "@" + t.Value + ";")) + language.GetString() + "@" + strText + ";";
        }

        public string GetString(ISOCode language)
        {
            return Texts.Where(t => string.Equals(t.Key, language.GetString(), StringComparison.OrdinalIgnoreCase)).Select(t => t.Value).FirstOrDefault() ?? "";
        }

        /// <summary>All texts as the host writes them: "en_US@text;de_DE@text;".</summary>
        public string GetAsString()
        {
            return InternalString;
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
