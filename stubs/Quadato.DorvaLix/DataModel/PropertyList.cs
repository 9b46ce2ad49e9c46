// Host stand-in: property ids, property values and the property lists of the data model objects (not the real platform).
// Values are kept as strings under (id, index); an id "exists" in a list once a value was set for it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PageIds = Quadato.DorvaLix.DataModel.Properties.Page;
using ProjectIds = Quadato.DorvaLix.DataModel.Properties.Project;

namespace Quadato.DorvaLix.DataModel
{
    public partial class AnyPropertyId
    {
        public AnyPropertyId(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }

        public static implicit operator AnyPropertyId(int id) { return new AnyPropertyId(id); }
        public static bool operator ==(AnyPropertyId a, AnyPropertyId b) { return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.Id == b.Id); }
        public static bool operator !=(AnyPropertyId a, AnyPropertyId b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is AnyPropertyId && this == (AnyPropertyId)obj; }
        public override int GetHashCode() { return Id; }
        public override string ToString() { return Id.ToString(CultureInfo.InvariantCulture); }
    }

    public partial class PropertyValue
    {
        private string m_value = "";

        public void Set(string strValue) { m_value = strValue ?? ""; }
        public bool IsEmpty { get { return m_value.Length == 0; } }
        public int ToInt() { int value; return int.TryParse(m_value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0; }
        public bool ToBool() { return m_value == "1" || m_value.ToLowerInvariant() == "true"; }
        public override string ToString() { return m_value; }

        public static implicit operator PropertyValue(string value) { var pv = new PropertyValue(); pv.Set(value); return pv; }
        public static implicit operator PropertyValue(int value) { return value.ToString(CultureInfo.InvariantCulture); }
        public static implicit operator PropertyValue(bool value) { return value ? "1" : "0"; }
        public static implicit operator int(PropertyValue value) { return value.ToInt(); }
        public static implicit operator bool(PropertyValue value) { return value.ToBool(); }
        public static explicit operator double(PropertyValue value) { return double.Parse(value.m_value, CultureInfo.InvariantCulture); }
    }

    /// <summary>The values of one object's properties.</summary>
    public partial class PropertyList
    {
        private readonly Dictionary<(int, int), string> m_values = new Dictionary<(int, int), string>();

        public PropertyValue this[AnyPropertyId id]
        {
            get { return get_Property(id); }
            set { set_Property(id, value); }
        }

        public bool Exists(AnyPropertyId id) { return m_values.Keys.Any(k => k.Item1 == id.Id); }

        public PropertyValue get_Property(AnyPropertyId id) { return get_Property(id, 0); }

        public PropertyValue get_Property(AnyPropertyId id, int index)
        {
            string value;
            return m_values.TryGetValue((id.Id, index), out value) ? value : "";
        }

        public void set_Property(AnyPropertyId id, PropertyValue value) { set_Property(id, 0, value); }

        public void set_Property(AnyPropertyId id, int index, PropertyValue value) { m_values[(id.Id, index)] = value == null ? "" : value.ToString(); }

        /// <summary>The ids holding a non-empty value.</summary>
        public AnyPropertyId[] ExistingIds
        {
            get { return m_values.Where(v => v.Value.Length > 0).Select(v => new AnyPropertyId(v.Key.Item1)).Distinct().ToArray(); }
        }

        public PropertyValue[] ExistingValues
        {
            get { return m_values.Where(v => v.Value.Length > 0).Select(v => Bound(v.Key.Item1, v.Value)).ToArray(); }
        }

        internal IEnumerable<(int, int)> Keys { get { return m_values.Keys; } }

        internal void CopyFrom(PropertyList other)
        {
            foreach (var key in other.m_values.Keys)
                m_values[key] = other.m_values[key];
        }
    }

    public partial class PagePropertyList : PropertyList
    {
        public PropertyValue PAGE_COUNTER { get { return this[PageIds.PAGE_COUNTER]; } set { this[PageIds.PAGE_COUNTER] = value; } }
        public PropertyValue PAGE_SUBCOUNTER { get { return this[PageIds.PAGE_SUBCOUNTER]; } set { this[PageIds.PAGE_SUBCOUNTER] = value; } }
        public PropertyValue WRITEPROTECTED { get { return this[PageIds.WRITEPROTECTED]; } set { this[PageIds.WRITEPROTECTED] = value; } }
        public PropertyValue WRITEPROTECTED_AUTOMATIC { get { return this[PageIds.WRITEPROTECTED_AUTOMATIC]; } set { this[PageIds.WRITEPROTECTED_AUTOMATIC] = value; } }
        public PropertyValue PAGE_AUTO_CREATED_INFO { get { return this[PageIds.PAGE_AUTO_CREATED_INFO]; } set { this[PageIds.PAGE_AUTO_CREATED_INFO] = value; } }
        public PropertyValue PAGE_SOLUTION { get { return this[PageIds.PAGE_SOLUTION]; } set { this[PageIds.PAGE_SOLUTION] = value; } }
        public PropertyValue PAGE_SCALE { get { return this[PageIds.PAGE_SCALE]; } set { this[PageIds.PAGE_SCALE] = value; } }
        public PropertyValue PAGE_NOMINATIOMN { get { return this[PageIds.PAGE_NOMINATIOMN]; } set { this[PageIds.PAGE_NOMINATIOMN] = value; } }
    }

    public partial class ProjectPropertyList : PropertyList
    {
        public PropertyValue PROJ_HIERARCHY_CODEDSEPARATORS { get { return this[ProjectIds.PROJ_HIERARCHY_CODEDSEPARATORS]; } set { this[ProjectIds.PROJ_HIERARCHY_CODEDSEPARATORS] = value; } }
    }

    public partial class PlaceHolderPropertyList : PropertyList
    {
        public PropertyValue PLACEHOLDER_USE_IN_COGINEER { get { return this[2001]; } set { this[2001] = value; } }
        public PropertyValue PLACEHOLDER_DELETE_AFTER_USAGE_IN_COGINEER { get { return this[2002]; } set { this[2002] = value; } }
    }
}
