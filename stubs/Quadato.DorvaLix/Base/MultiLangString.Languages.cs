// Host stand-in (not the real platform): the languages of a multi-language string set in the host's internal form
// "en_US@text;de_DE@Text;" (031), and the locking exception. A language's number is the place of its code in the
// stand-in's table of codes, grown as codes appear; 0 (_UNDEFINED) holds a text given without a language.
using System.Collections.Generic;
using System.Linq;

namespace Quadato.DorvaLix.Base
{
    public partial class MultiLangString
    {
        /// <summary>(code, text) in the order of the internal string.</summary>
        private IEnumerable<KeyValuePair<string, string>> Texts
        {
            get
            {
                return InternalString.Split(';').Where(s => s.Length > 0).Select(s => s.IndexOf('@') < 0
                    ? new KeyValuePair<string, string>("", s)
                    : new KeyValuePair<string, string>(s.Substring(0, s.IndexOf('@')), s.Substring(s.IndexOf('@') + 1)));
            }
        }

        public void GetLanguageList(ref LanguageList languageList)
        {
            languageList = new LanguageList();
            languageList.AddRange(Texts.Select(t => ISOCode.LanguageOf(t.Key)));
        }

        public string GetString(ISOCode.Language language)
        {
            string code = ISOCode.CodeOf(language);
            return Texts.Where(t => t.Key == code).Select(t => t.Value).FirstOrDefault() ?? "";
        }
    }

    public partial class LanguageList : List<ISOCode.Language>
    {
    }

    public partial class ISOCode
    {
        private static readonly List<string> s_codes = new List<string> { "" };

        internal static Language LanguageOf(string strCode)
        {
            lock (s_codes)
            {
                if (!s_codes.Contains(strCode))
                    s_codes.Add(strCode);
                return (Language)s_codes.IndexOf(strCode);
            }
        }

        internal static string CodeOf(Language language)
        {
            lock (s_codes)
                return (int)language < s_codes.Count ? s_codes[(int)language] : null;
        }
    }

    /// <summary>An object could not be locked (another user holds it).</summary>
    public partial class LockingException : BaseException
    {
        public LockingException(string strMessage) : base(strMessage, MessageLevel.Error) { }
    }
}
