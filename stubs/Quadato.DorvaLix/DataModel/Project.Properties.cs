// Host stand-in (not the real platform): more of a project (folders, identity, type), finding an open project by name,
// property definitions and indexed values, the project ids the management add-in reads.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ProjectIds = Quadato.DorvaLix.DataModel.Properties.Project;

namespace Quadato.DorvaLix.DataModel
{
    public partial class Project
    {
        private static int s_lastDatabaseIdentifier;
        private uint m_databaseIdentifier;

        /// <summary>The project's path without the extension of its project file.</summary>
        public string ProjectFullName { get { return Path.ChangeExtension(ProjectLinkFilePath, null); } }
        public string ImageDirectory { get { return Path.Combine(ProjectDirectoryPath, "Images"); } }
        public string DocumentDirectory { get { return Path.Combine(ProjectDirectoryPath, "Documents"); } }
        public bool IsReadOnly { get { return new FileInfo(ProjectLinkFilePath).IsReadOnly; } }
        public ProjectType TypeOfProject { get; set; } = ProjectType.Schematic;

        /// <summary>A number the host gives each project it opens.</summary>
        public uint DatabaseIdentifier
        {
            get
            {
                if (m_databaseIdentifier == 0)
                    m_databaseIdentifier = (uint)Interlocked.Increment(ref s_lastDatabaseIdentifier);
                return m_databaseIdentifier;
            }
        }
    }

    public partial class ProjectManager
    {
        public bool LockProjectByDefault { get; set; }

        /// <summary>The open project with this name, full name or project file; null if none.</summary>
        public Project GetProject(string strProjectName)
        {
            return OpenProjects.FirstOrDefault(p => new[] { p.ProjectName, p.ProjectFullName, p.ProjectLinkFilePath }
                .Any(n => string.Equals(n, strProjectName, StringComparison.OrdinalIgnoreCase)));
        }
    }

    public partial class ProjectPropertyList
    {
        public PropertyValue PROJ_GUID { get { return this[ProjectIds.PROJ_GUID]; } set { this[ProjectIds.PROJ_GUID] = value; } }
        public PropertyValue PROJ_CLOUD_PROJECT_ID { get { return this[ProjectIds.PROJ_CLOUD_PROJECT_ID]; } set { this[ProjectIds.PROJ_CLOUD_PROJECT_ID] = value; } }

        /// <summary>A value that knows its property (definition, indexes).</summary>
        public new PropertyValue this[AnyPropertyId id]
        {
            get
            {
                PropertyValue value = get_Property(id);
                value.m_list = this;
                value.m_id = id;
                return value;
            }
            set { set_Property(id, value); }
        }
    }

    public partial class PropertyDefinition
    {
        internal PropertyDefinition(AnyPropertyId id) { Id = id; }

        public AnyPropertyId Id { get; private set; }

        /// <summary>The stand-in's project properties hold one value each.</summary>
        public bool IsIndexed { get { return false; } }
    }

    public partial class AnyPropertyId
    {
        public int AsInt { get { return Id; } }
        public string AsString { get { return ToString(); } }
        public PropertyDefinition Definition { get { return new PropertyDefinition(this); } }
    }

    public partial class PropertyValue
    {
        internal PropertyList m_list;
        internal AnyPropertyId m_id;

        public PropertyDefinition Definition { get { return m_id.Definition; } }

        /// <summary>The indexes above 0 that hold a value.</summary>
        public int[] Indexes
        {
            get { return m_list.Keys.Where(k => k.Item1 == m_id.Id && k.Item2 > 0 && !m_list.get_Property(m_id, k.Item2).IsEmpty).Select(k => k.Item2).ToArray(); }
        }

        public PropertyValue this[int nIndex] { get { return m_list.get_Property(m_id, nIndex); } }

        public static explicit operator string(PropertyValue value) { return value.ToString(); }
    }
}

namespace Quadato.DorvaLix.DataModel.Properties
{
    public partial class Project
    {
        public static readonly Project PROJ_GUID = new Project(10043), PROJ_CLOUD_PROJECT_ID = new Project(10440);

        /// <summary>Every project property id the stand-in knows.</summary>
        public static AnyPropertyId[] AllProjectPropIDs
        {
            get { return typeof(Project).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (AnyPropertyId)f.GetValue(null)).Distinct().ToArray(); }
        }
    }
}
