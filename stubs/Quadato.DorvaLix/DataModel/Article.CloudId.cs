// Host stand-in (not the real platform): a part's id in the parts-management cloud, and property values that know their
// property, for the parts-management add-in (023).
namespace Quadato.DorvaLix.DataModel
{
    public partial class ArticlePropertyList
    {
        public PropertyValue ARTICLE_CPMS_GUID { get { return this[22950]; } set { this[22950] = value; } }
    }

    public partial class PropertyValue
    {
        public AnyPropertyId Id { get { return m_id; } }
    }

    public partial class PropertyList
    {
        /// <summary>The value bound to its property (Definition, Indexes).</summary>
        private PropertyValue Bound(int id, string strValue)
        {
            PropertyValue value = strValue;
            value.m_list = this;
            value.m_id = id;
            return value;
        }
    }
}
