// Host stand-in: translation with the host's dictionary, kept in memory (part 003; not the real platform).
// An entry holds one text per language; texts are imported from the host's language XML files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;

namespace Quadato.DorvaLix.HEServices
{
    public partial class Translate
    {
        private static readonly List<Dictionary<string, string>> s_dictionary = new List<Dictionary<string, string>>();

        /// <summary>Adds the texts of a language file (root/TextSection/MT/T xml:lang) to the dictionary.</summary>
        public bool ImportDatabaseTexts(string strFile, string strFilter, string strLanguages)
        {
            try
            {
                XNamespace xml = XNamespace.Xml;
                foreach (XElement mt in XDocument.Load(strFile).Descendants("MT"))
                {
                    var entry = mt.Elements("T").ToDictionary(t => (string)t.Attribute(xml + "lang"), t => t.Value, StringComparer.OrdinalIgnoreCase);
                    lock (s_dictionary)
                        s_dictionary.Add(entry);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The dictionary entry holding the text in any language; an unknown text stays in the GUI language.</summary>
        public MultiLangString TranslateText(string strText, Project project)
        {
            return Lookup(strText, e => e.ContainsValue(strText));
        }

        internal static MultiLangString Lookup(string strText, Func<Dictionary<string, string>, bool> match)
        {
            var result = new MultiLangString();
            Dictionary<string, string> entry;
            lock (s_dictionary)
                entry = s_dictionary.LastOrDefault(match);
            if (entry == null)
                result.AddString(new Languages().GuiLanguage, strText);
            else
                foreach (var text in entry)
                    result.AddString(new ISOCode(text.Key), text.Value);
            return result;
        }
    }
}
