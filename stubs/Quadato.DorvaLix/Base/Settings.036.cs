// Host stand-in (not the real platform): multi-language settings and texts shown in the GUI language (part 036).
// Languages are numbered in the order they are first asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Quadato.DorvaLix.Base
{
    public partial class Settings
    {
        public MultiLangString GetMultiLangStringSetting(string strName, int nIndex)
        {
            var value = new MultiLangString();
            value.SetAsString(GetStringSetting(strName, nIndex));
            return value;
        }
    }

    public partial class MultiLangString
    {
        /// <summary>The text in the language given by number, else the first text.</summary>
        public string GetStringToDisplay(int nLanguage)
        {
            string code = ISOCode.FromNumber(nLanguage);
            var texts = InternalString.Split(';').Where(t => t.Contains("@")).Select(t => t.Split(new[] { '@' }, 2)).ToList();
            var text = texts.FirstOrDefault(t => string.Equals(t[0], code, StringComparison.OrdinalIgnoreCase)) ?? texts.FirstOrDefault();
            return text == null ? "" : text[1];
        }
    }

    public partial class ISOCode
    {
        private static readonly List<string> s_numbers = new List<string>();

        public int GetNumber()
        {
            lock (s_numbers)
            {
                if (!s_numbers.Contains(Code))
                    s_numbers.Add(Code);
                return s_numbers.IndexOf(Code) + 1;
            }
        }

        internal static string FromNumber(int nLanguage)
        {
            lock (s_numbers)
                return nLanguage > 0 && nLanguage <= s_numbers.Count ? s_numbers[nLanguage - 1] : "";
        }
    }

    public partial class SysMessagesCollection : IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            return m_messages.GetEnumerator();
        }
    }
}
