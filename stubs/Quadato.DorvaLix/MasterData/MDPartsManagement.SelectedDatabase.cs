// Host stand-in (not the real platform): the selected parts database as the data-portal add-in (036) uses it: opened
// and closed, read-only or not, parts by number and by EDP checksum, import of a list of part XML files (a file
// that cannot be imported leaves an error in the host's message list).
using System;
using System.Collections;
using System.Linq;
using System.Xml;
using Quadato.DorvaLix.Base;

namespace Quadato.DorvaLix.MasterData
{
    public partial class MDPartsManagement
    {
        public enum DatabaseState { Writable = 0, ReadOnly = 1 }

        public MDPartsDatabase SelectedPartsDatabase
        {
            get { return new MDPartsDatabase(); }
        }

        public DatabaseState PartsDatabaseState
        {
            get { return MDPartsDatabase.ReadOnly ? DatabaseState.ReadOnly : DatabaseState.Writable; }
        }

        /// <summary>Imports each file of the list; the parts take their EDP checksum (P_ARTICLE_EDP_CHECKSUM) along.</summary>
        public void ImportParts(ArrayList files, string strImportAction, ImportMode mode, bool bShowDialog, ImportIdentifier identifier, string strFieldMapping)
        {
            foreach (string file in files)
            {
                try
                {
                    ImportParts(file, strImportAction, mode, bShowDialog, identifier, strFieldMapping);
                    var doc = new XmlDocument();
                    doc.Load(file);
                    foreach (XmlElement node in doc.SelectNodes("//partsmanagement/part[@P_ARTICLE_EDP_CHECKSUM]"))
                        foreach (MDPart part in new MDPartsDatabase().GetParts(new MDPartsDatabaseItemPropertyList { ARTICLE_PARTNR = node.GetAttribute("P_ARTICLE_PARTNR") }))
                            part.Properties.ARTICLE_EDP_CHECKSUM = node.GetAttribute("P_ARTICLE_EDP_CHECKSUM");
                }
                catch (Exception e)
                {
                    SysMessagesCollection.Add(new BaseException(file + ": " + e.Message, MessageLevel.Error));
                }
            }
        }
    }

    public partial class MDPartsDatabase
    {
        private bool m_bClosed;

        /// <summary>The host's side: the parts database is opened read-only.</summary>
        public static bool ReadOnly { get; set; }

        public bool IsOpen { get { return !m_bClosed; } }
        public bool IsReadOnly { get { return ReadOnly; } }
        public bool IsSchemeUpToDate { get; private set; } = true;

        public void UpdateScheme()
        {
            IsSchemeUpToDate = true;
        }

        public MDPart GetPart(string strPartNr)
        {
            lock (AllParts)
                return AllParts.FirstOrDefault(p => p.PartNr == strPartNr);
        }

        public void Close()
        {
            m_bClosed = true;
        }
    }

    public partial class MDPartsDatabaseItemPropertyList
    {
        public string ARTICLE_EDP_CHECKSUM { get; set; }
    }
}
