// Host stand-in (not the real platform): functions created in a project with their part references, boxed devices,
// groups of placed objects and the objects the user has selected (031). ArticleReferences hands out copies; a changed
// copy is written back into its function by StoreToObject. The stand-in locks nothing by hand (SmartLock does nothing).
using System.Collections.Generic;
using System.Linq;

namespace Quadato.DorvaLix.DataModel
{
    public partial class StorableObject
    {
        public void SmartLock() { }
    }

    public partial class Project
    {
        internal readonly List<Function> m_functions = new List<Function>();
    }

    public partial class Function
    {
        private Project m_project;
        internal readonly List<ArticleReference> m_articleReferences = new List<ArticleReference>();

        public void Create(Project project)
        {
            m_project = project;
            project.m_functions.Add(this);
        }

        public override Project Project { get { return m_project ?? base.Project; } }

        public ArticleReference[] ArticleReferences
        {
            get { return m_articleReferences.Select((r, i) => r.CopyAt(i)).ToArray(); }
        }

        public ArticleReference AddArticleReference(string strPartNr)
        {
            var reference = new ArticleReference(this, strPartNr, m_articleReferences.Count);
            m_articleReferences.Add(reference);
            return reference;
        }
    }

    /// <summary>A black box: a device drawn as a box.</summary>
    public partial class BoxedDevice : Function
    {
    }

    public partial class FunctionPropertyList
    {
        public PropertyValue FUNC_FULLDEVICETAG { get { return this[20006]; } set { this[20006] = value; } }
        public PropertyValue FUNC_MOUNTINGLOCATION { get { return this[20007]; } set { this[20007] = value; } }
        /// <summary>Power dissipation in W (invariant number).</summary>
        public PropertyValue FUNC_POWER_DISSIPATION { get { return this[20008]; } set { this[20008] = value; } }
        /// <summary>True for an enclosure (a cabinet).</summary>
        public PropertyValue FUNC_ENCLOSURE { get { return this[20009]; } set { this[20009] = value; } }
        public PropertyValue FUNCTION_EDP_ADAPTER { get { return this[20910]; } set { this[20910] = value; } }
        public PropertyValue FUNCTION_EDP_ADAPTER_ADDITIONAL { get { return this[20911]; } set { this[20911] = value; } }
    }

    /// <summary>A part used by a function.</summary>
    public partial class ArticleReference : StorableObject
    {
        private readonly Function m_parent;
        private int m_index;

        internal ArticleReference(Function parent, string strPartNr, int nIndex)
        {
            m_parent = parent;
            m_index = nIndex;
            PartNr = strPartNr;
            Properties = new ArticleReferencePropertyList();
        }

        public string PartNr { get; set; }
        public ArticleReferencePropertyList Properties { get; private set; }
        public StorableObject ParentObject { get { return m_parent; } }

        internal ArticleReference CopyAt(int nIndex)
        {
            var copy = (ArticleReference)MemberwiseClone();
            copy.m_index = nIndex;
            copy.Properties = new ArticleReferencePropertyList();
            copy.Properties.CopyFrom(Properties);
            return copy;
        }

        /// <summary>Writes this reference into its function.</summary>
        public void StoreToObject()
        {
            m_parent.m_articleReferences[m_index] = CopyAt(m_index);
        }
    }

    public partial class ArticleReferencePropertyList : PropertyList
    {
        public PropertyValue ARTICLE_ORDERNR { get { return this[22003]; } set { this[22003] = value; } }
        public PropertyValue ARTICLE_MANUFACTURER { get { return this[22007]; } set { this[22007] = value; } }

        /// <summary>Indexed: ARTICLE_FREE_DATA_VALUE[n].</summary>
        public PropertyValue ARTICLE_FREE_DATA_VALUE
        {
            get
            {
                PropertyValue value = get_Property(22230);
                value.m_list = this;
                value.m_id = 22230;
                return value;
            }
        }
    }

    public partial class SelectionSet
    {
        private static readonly List<StorableObject> s_selection = new List<StorableObject>();
        private int m_next;

        /// <summary>The host's side: the user selects these objects.</summary>
        public static void Select(params StorableObject[] objects)
        {
            lock (s_selection)
            {
                s_selection.Clear();
                s_selection.AddRange(objects);
            }
        }

        public StorableObject[] Selection { get { lock (s_selection) return s_selection.ToArray(); } }

        /// <summary>The first selected object (bFirst) or the next one; null after the last.</summary>
        public StorableObject GetSelectedObject(bool bFirst)
        {
            StorableObject[] selection = Selection;
            if (bFirst)
                m_next = 0;
            return m_next < selection.Length ? selection[m_next++] : null;
        }
    }
}

namespace Quadato.DorvaLix.DataModel.Graphics
{
    /// <summary>Objects grouped into one.</summary>
    public partial class Group : Placement
    {
        private readonly List<StorableObject> m_subPlacements = new List<StorableObject>();

        public StorableObject[] SubPlacements { get { return m_subPlacements.ToArray(); } }

        public void AddSubPlacement(StorableObject placement)
        {
            m_subPlacements.Add(placement);
        }
    }
}
