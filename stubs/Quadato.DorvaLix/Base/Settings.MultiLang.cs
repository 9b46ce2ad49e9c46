// Host stand-in (not the real platform): multi-language settings and texts shown in the GUI language (part 036).
// Languages are numbered as in MultiLangString.Languages.cs.
using System;
using System.Collections;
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
            string code = ISOCode.CodeOf((ISOCode.Language)nLanguage);
            return Texts.Where(t => string.Equals(t.Key, code, StringComparison.OrdinalIgnoreCase)).Concat(Texts).Select(t => t.Value).FirstOrDefault() ?? "";
        }
    }

    public partial class ISOCode
    {
        public int GetNumber()
        {
            return (int)LanguageOf(Code);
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
