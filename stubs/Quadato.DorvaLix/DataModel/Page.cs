// Host stand-in: pages and the objects placed on them, in memory (not the real platform).
// A page's name is made of its structure properties and counters: "==FA=Plant++Place+Location#No&Doc:User/Counter.Sub".
using System.Collections.Generic;
using System.Linq;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel.MasterData;
using PageIds = Quadato.DorvaLix.DataModel.Properties.Page;

namespace Quadato.DorvaLix.DataModel
{
    public partial class StorableObject
    {
    }

    public partial class Page : StorableObject
    {
        private static readonly (string, int)[] s_nameParts =
            { ("==", 1101), ("=", 1201), ("++", 1301), ("+", 1401), ("#", 1501), ("&", 1601), (":", 1701) };

        internal readonly List<Placement> m_placements = new List<Placement>();
        internal List<Page> m_owner;

        /// <summary>A page not yet in a project (a macro's page).</summary>
        public Page()
        {
            Properties = new PagePropertyList();
            GridSize = 4.0;
            PlotFrame = new PlotFrame();
        }

        public Page(Project project, DocumentTypeManager.DocumentType type, PagePropertyList pagePropertyList) : this()
        {
            PageType = type;
            SetName(pagePropertyList);
            m_owner = project.m_pages;
            m_owner.Add(this);
        }

        public PagePropertyList Properties { get; private set; }

        public string Name { get { return NameOf(Properties); } }
        public string IdentifyingName { get { return Name; } }
        public Placement[] AllPlacements { get { return m_placements.ToArray(); } }
        public double GridSize { get; set; }
        public PlotFrame PlotFrame { get; set; }
        public WindowMacro.Enums.RepresentationType MacroRepresentationType { get; set; }
        public DocumentTypeManager.DocumentType PageType { get; set; }

        public void SetName(PagePropertyList pagePropertyList)
        {
            Properties.CopyFrom(pagePropertyList);
        }

        /// <summary>Takes the page out of its project (or macro).</summary>
        public void Remove()
        {
            if (m_owner != null)
                m_owner.Remove(this);
            m_owner = null;
        }

        internal void Add(Placement placement)
        {
            placement.Page = this;
            m_placements.Add(placement);
        }

        internal static string NameOf(PropertyList properties)
        {
            var name = new global::System.Text.StringBuilder();
            foreach (var (prefix, first) in s_nameParts)
            {
                string[] parts = Enumerable.Range(first, first == 1501 || first == 1601 ? 1 : 10)
                    .Select(id => properties.get_Property(id).ToString()).Where(v => v.Length > 0).ToArray();
                if (parts.Length > 0)
                    name.Append(prefix).Append(string.Join(".", parts));
            }
            name.Append('/').Append(properties.get_Property(PageIds.PAGE_COUNTER).ToString());
            if (!properties.get_Property(PageIds.PAGE_SUBCOUNTER).IsEmpty)
                name.Append('.').Append(properties.get_Property(PageIds.PAGE_SUBCOUNTER).ToString());
            return name.ToString();
        }
    }

    /// <summary>An object placed on a page.</summary>
    public partial class Placement : StorableObject
    {
        public PointD Location { get; set; }
        public Page Page { get; internal set; }

        public void Remove()
        {
            if (Page != null)
                Page.m_placements.Remove(this);
            Page = null;
        }

        /// <summary>A copy moved by (dx, dy), not yet on a page.</summary>
        internal virtual Placement CopyMoved(double dx, double dy)
        {
            var copy = (Placement)MemberwiseClone();
            copy.Page = null;
            copy.Location = new PointD(Location.X + dx, Location.Y + dy);
            return copy;
        }
    }

    public partial interface IPlaceHolder
    {
        string Name { get; set; }
        string[] VariableNames { get; }
        int FindRecord(string strRecordName);
        void AddRecord(string strRecordName);
        void ApplyRecord(string strRecordName);
        void set_Value(string strRecordName, string strVariableName, string strValue);
    }

    /// <summary>A placeholder: named records of values for its variables; applying a record sets the variables' values.</summary>
    public partial class PlaceHolder : Placement, IPlaceHolder
    {
        private List<KeyValuePair<string, Dictionary<string, string>>> m_records = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public PlaceHolder()
        {
            Name = "";
            VariableNames = new string[0];
            Properties = new PlaceHolderPropertyList();
            Values = new Dictionary<string, string>();
        }

        public string Name { get; set; }
        public string[] VariableNames { get; set; }
        public PlaceHolderPropertyList Properties { get; private set; }

        /// <summary>The variables' values after the last record applied.</summary>
        public Dictionary<string, string> Values { get; private set; }

        public int FindRecord(string strRecordName)
        {
            return m_records.FindIndex(r => r.Key == strRecordName);
        }

        public void AddRecord(string strRecordName)
        {
            m_records.Add(new KeyValuePair<string, Dictionary<string, string>>(strRecordName, new Dictionary<string, string>()));
        }

        public void set_Value(string strRecordName, string strVariableName, string strValue)
        {
            m_records[FindRecord(strRecordName)].Value[strVariableName] = strValue;
        }

        public void ApplyRecord(string strRecordName)
        {
            foreach (var value in m_records[FindRecord(strRecordName)].Value)
                Values[value.Key] = value.Value;
        }

        public void SmartLock()
        {
        }

        internal override Placement CopyMoved(double dx, double dy)
        {
            var copy = (PlaceHolder)base.CopyMoved(dx, dy);
            copy.m_records = m_records.Select(r => new KeyValuePair<string, Dictionary<string, string>>(r.Key, new Dictionary<string, string>(r.Value))).ToList();
            copy.Values = new Dictionary<string, string>(Values);
            copy.Properties = new PlaceHolderPropertyList();
            copy.Properties.CopyFrom(Properties);
            return copy;
        }
    }
}

namespace Quadato.DorvaLix.DataModel.Graphics
{
    /// <summary>A text placed on a page.</summary>
    public partial class Text : Placement
    {
        public string Contents { get; set; }
    }
}

namespace Quadato.DorvaLix.DataModel.Planning
{
    public partial class PlanningSegment : StorableObject
    {
        public PlanningSegmentPropertyList Properties { get; } = new PlanningSegmentPropertyList();
    }

    public partial class PlanningSegmentPropertyList : PropertyList
    {
        public PropertyValue DMPLAOBJECT_AUTO_CREATED_INFO { get { return this[2101]; } set { this[2101] = value; } }
    }
}
