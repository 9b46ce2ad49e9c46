// Host stand-in: translation of a GUI-language text into given languages (part 013; not the real platform).
using System.Collections.Generic;
using Quadato.DorvaLix.Base;

namespace Quadato.DorvaLix.DataModel
{
    public partial class XEcTranslationHelper
    {
        /// <summary>The texts of the dictionary entry (see the overload taking a project) in the given languages that it holds.</summary>
        public MultiLangString TranslateTextFromGuiLanguage(string strText, List<string> languages)
        {
            MultiLangString all = TranslateTextFromGuiLanguage(strText, (Project)null);
            var result = new MultiLangString();
            foreach (string language in languages)
                if (all.GetString(new ISOCode(language)) != "")
                    result.AddString(new ISOCode(language), all.GetString(new ISOCode(language)));
            return result;
        }
    }
}
