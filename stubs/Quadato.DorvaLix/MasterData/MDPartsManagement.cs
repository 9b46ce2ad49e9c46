// Host stand-in (not the real platform): the parts database, held in memory, filled by importing part XML files
// (<partsmanagement><part P_ARTICLE_PARTNR=".." P_ARTICLE_UNIQUEID=".."/>).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Quadato.DorvaLix.MasterData
{
    public partial class MDPartsManagement
    {
        /// <summary>Numbered like HEServices.PartsService.ImportMode.</summary>
        public enum ImportMode { CreateNewOrUpdate = 0, UpdateExisting = 1, CreateNew = 2, InsertDevice = 3 }

        public enum ImportIdentifier { UniqueID = 0, File_Path = 1 }

        public MDPartsDatabase OpenDatabase()
        {
            return new MDPartsDatabase();
        }

        /// <summary>Imports the parts of a part XML file: new part numbers are added, known ones updated, as the mode allows.</summary>
        public void ImportParts(string strFile, string strImportAction, ImportMode mode, bool bShowDialog, ImportIdentifier identifier, string strFieldMapping)
        {
            var doc = new XmlDocument();
            doc.Load(strFile);
            foreach (XmlElement node in doc.SelectNodes("//partsmanagement/part"))
            {
                string partNr = node.GetAttribute("P_ARTICLE_PARTNR");
                lock (MDPartsDatabase.AllParts)
                {
                    MDPart part = MDPartsDatabase.AllParts.FirstOrDefault(p => p.PartNr == partNr);
                    if (part == null && mode != ImportMode.UpdateExisting)
                        MDPartsDatabase.AllParts.Add(part = new MDPart(partNr));
                    else if (part != null && mode == ImportMode.CreateNew)
                        part = null;
                    if (part != null)
                        part.Properties.ARTICLE_UNIQUEID = node.GetAttribute("P_ARTICLE_UNIQUEID");
                }
            }
        }
    }

    public partial class MDPartsDatabase : IDisposable
    {
        internal static readonly List<MDPart> AllParts = new List<MDPart>();

        /// <summary>The parts whose set search properties all match.</summary>
        public MDPart[] GetParts(MDPartsDatabaseItemPropertyList search)
        {
            lock (AllParts)
                return AllParts.Where(p => (search.ARTICLE_PARTNR == null || p.PartNr == search.ARTICLE_PARTNR)
                    && (search.ARTICLE_UNIQUEID == null || p.Properties.ARTICLE_UNIQUEID == search.ARTICLE_UNIQUEID)
                    && (search.ARTICLE_EDP_CHECKSUM == null || p.Properties.ARTICLE_EDP_CHECKSUM == search.ARTICLE_EDP_CHECKSUM)).ToArray();
        }

        public void Dispose() { }
    }

    public partial class MDPart
    {
        public MDPart(string strPartNr)
        {
            PartNr = strPartNr;
        }

        public string PartNr { get; private set; }
        public MDPartsDatabaseItemPropertyList Properties { get; } = new MDPartsDatabaseItemPropertyList();
    }

    public partial class MDPartsDatabaseItemPropertyList
    {
        public string ARTICLE_UNIQUEID { get; set; }
        public string ARTICLE_PARTNR { get; set; }
    }
}
