// Host stand-in (not the real platform): a project's database identifier and the open project found by name or file (017).
using System;
using System.Linq;

namespace Quadato.DorvaLix.DataModel
{
    public partial class Project
    {
        private static uint s_lastDatabaseIdentifier;
        private uint m_databaseIdentifier;

        /// <summary>The identifier of the project's database while it is open, given at its first use.</summary>
        public uint DatabaseIdentifier
        {
            get
            {
                lock (m_pages)
                    return m_databaseIdentifier != 0 ? m_databaseIdentifier : (m_databaseIdentifier = ++s_lastDatabaseIdentifier);
            }
        }
    }

    public partial class ProjectManager
    {
        /// <summary>The open project of that name or project file; null when it is not open.</summary>
        public Project GetProject(string strProject)
        {
            lock (s_projects)
                return s_projects.FirstOrDefault(p => string.Equals(p.ProjectName, strProject, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(p.ProjectLinkFilePath, strProject, StringComparison.OrdinalIgnoreCase));
        }
    }
}
