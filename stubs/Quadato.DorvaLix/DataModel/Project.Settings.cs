// Host stand-in: project types, closing, project settings and the project manager's lookups
// (part 003; not the real platform).
using System;
using System.Collections.Generic;
using System.IO;
using Quadato.DorvaLix.Base;

namespace Quadato.DorvaLix.DataModel
{
    public partial class Project
    {
        /// <summary>The kinds of project (TypeOfProject).</summary>
        public enum ProjectType { Schematic = 1, Macro = 2 }

        internal readonly Dictionary<string, List<string>> m_settings = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public void Close()
        {
            ProjectManager.Remove(this);
        }
    }

    public partial class ProjectManager : IDisposable
    {
        public enum OpenMode { Standard = 0, ReadOnly = 1, Exclusive = 2, OpenForMacroLibrary = 3 }

        /// <summary>The host's project and macro folders ($(MD_PROJECTS), $(MD_MACROS)).</summary>
        public partial class ProjectPaths
        {
            public string Projects { get { return PathMap.SubstitutePath("$(MD_PROJECTS)"); } }
            public string Macros { get { return PathMap.SubstitutePath("$(MD_MACROS)"); } }
        }

        public ProjectPaths Paths { get; } = new ProjectPaths();

        public Project OpenProject(string strProjectLinkFile, OpenMode mode)
        {
            return OpenProject(strProjectLinkFile);
        }

        internal static void Remove(Project project)
        {
            lock (s_projects)
                s_projects.Remove(project);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The settings stored in a project (kept with the open project in memory).</summary>
    public partial class ProjectSettings
    {
        private readonly Dictionary<string, List<string>> m_settings;

        public ProjectSettings(Project project)
        {
            m_settings = project.m_settings;
        }

        public bool ExistSetting(string strName)
        {
            lock (m_settings)
                return m_settings.ContainsKey(strName);
        }

        public string GetStringSetting(string strName, int nIndex)
        {
            lock (m_settings)
            {
                List<string> list;
                return m_settings.TryGetValue(strName, out list) && nIndex < list.Count ? list[nIndex] : "";
            }
        }

        public void SetStringSetting(string strName, string strValue)
        {
            lock (m_settings)
            {
                List<string> list;
                if (!m_settings.TryGetValue(strName, out list) || list.Count == 0)
                    m_settings[strName] = list = new List<string> { "" };
                list[0] = strValue ?? "";
            }
        }

        public void AddStringSetting(string strName, string[] defaults, string[] allowed)
        {
            lock (m_settings)
                if (!m_settings.ContainsKey(strName))
                    m_settings[strName] = new List<string>(defaults ?? new string[0]);
        }
    }
}
