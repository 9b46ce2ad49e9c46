// Host stand-in: projects opened from their project file, held in memory with their pages; locking steps (not the real platform).
// A project "X.elk" keeps its data in the folder "X.edb"; the file's content is not read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProjectIds = Quadato.DorvaLix.DataModel.Properties.Project;

namespace Quadato.DorvaLix.DataModel
{
    public partial class Project
    {
        public enum FunctionGroup { Page }

        internal readonly List<Page> m_pages = new List<Page>();

        internal Project(string strProjectLinkFile)
        {
            ProjectLinkFilePath = strProjectLinkFile;
            ProjectName = Path.GetFileNameWithoutExtension(strProjectLinkFile);
            ProjectDirectoryPath = Path.ChangeExtension(strProjectLinkFile, "edb");
            Directory.CreateDirectory(ProjectDirectoryPath);
            Properties = new ProjectPropertyList();
            // Separators of the structure identifiers, by index: 1/2 functional assignment, 3/4 plant, 5/6 place of installation,
            // 7/8 location, 9/10 installation number, 11/12 document type, 13/14 user defined.
            Properties.PROJ_HIERARCHY_CODEDSEPARATORS = string.Join("\t", "", "==", ".", "=", ".", "++", ".", "+", ".", "#", ".", "&", ".", ":", ".");
            NamePrototype = new List<AnyPropertyId> { ProjectIds.Plant, ProjectIds.Location };
        }

        public string ProjectName { get; private set; }
        public string ProjectLinkFilePath { get; private set; }
        public string ProjectDirectoryPath { get; private set; }
        public ProjectPropertyList Properties { get; private set; }

        /// <summary>The structure ids the page names are made of (the project's page structure).</summary>
        public List<AnyPropertyId> NamePrototype { get; set; }

        /// <summary>Filters <see cref="Pages"/>; null: all pages.</summary>
        public PagesFilter Filter { get; set; }

        public Page[] Pages
        {
            get { return m_pages.Where(p => Filter == null || Filter.Matches(p)).ToArray(); }
        }

        public bool IsLocked { get; private set; }

        public void LockAllObjects()
        {
            IsLocked = true;
        }

        public UserInfo[] CurrentUsers
        {
            get { return new[] { new UserInfo { Name = Environment.UserName } }; }
        }

        public void GetNamePrototype(FunctionGroup group, PagePropertyList namePrototype)
        {
            foreach (AnyPropertyId id in NamePrototype)
                namePrototype[id] = id.ToString();
        }
    }

    /// <summary>A step of work during which the host locks the objects it touches (here: nothing to undo).</summary>
    public partial class LockingStep : IDisposable
    {
        public void Dispose() { }
    }

    public partial class UserInfo
    {
        public string Name { get; set; }
    }

    /// <summary>The projects open in the host.</summary>
    public partial class ProjectManager
    {
        private static readonly List<Project> s_projects = new List<Project>();

        public Project[] OpenProjects
        {
            get { lock (s_projects) return s_projects.ToArray(); }
        }

        /// <summary>Opens the project file (or returns the project when it is open already).</summary>
        public Project OpenProject(string strProjectLinkFile)
        {
            string path = Path.GetFullPath(strProjectLinkFile);
            lock (s_projects)
            {
                Project project = s_projects.FirstOrDefault(p => string.Equals(p.ProjectLinkFilePath, path, StringComparison.OrdinalIgnoreCase));
                if (project != null)
                    return project;
                if (!File.Exists(path))
                    throw new DataModelException("Project not found: " + path);
                project = new Project(path);
                s_projects.Add(project);
                return project;
            }
        }
    }

    public partial class PagesFilter
    {
        private PagePropertyList m_propertyList;

        public bool ExactNameMatching { get; set; }

        public void SetFilteredPropertyList(PagePropertyList propertyList)
        {
            m_propertyList = propertyList;
        }

        /// <summary>Exact: the page's full name is the list's; else every value the list sets is the page's.</summary>
        internal bool Matches(Page page)
        {
            if (m_propertyList == null)
                return true;
            if (ExactNameMatching)
                return page.Name == Page.NameOf(m_propertyList);
            return m_propertyList.Keys.All(k => m_propertyList.get_Property(k.Item1, k.Item2).IsEmpty
                || m_propertyList.get_Property(k.Item1, k.Item2).ToString() == page.Properties.get_Property(k.Item1, k.Item2).ToString());
        }
    }

    public partial class DocumentTypeManager
    {
        public enum DocumentType { Undefined = 0, Circuit = 1, CircuitSingleLine = 2, Graphics = 3, Overview = 4 }
    }

    public partial class DataModelException : Base.BaseException
    {
        public DataModelException(string strMessage) : base(strMessage, Base.MessageLevel.Error) { }
    }

    public partial class NameConflictException : DataModelException
    {
        public NameConflictException(string strMessage) : base(strMessage) { }
    }

    public partial class ProjectLockingException : DataModelException
    {
        public ProjectLockingException(string strMessage) : base(strMessage) { }
    }

    public partial class InvalidPageNameException : DataModelException
    {
        public InvalidPageNameException(string strMessage) : base(strMessage) { }
    }
}
