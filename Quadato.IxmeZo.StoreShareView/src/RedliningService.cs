/*
 * Applies redlining JSON to a named project or removes a project's placements, and records under a
 * shared lock which project name last received non-empty redlining.
 */
using Quadato.DorvaLix.DataModel;
using Eplan.Redlining;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Windows;

namespace Quadato.IxmeZo.StoreShareView
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    internal partial class RedliningService
    {
        public RedliningService ()
        {
        }

        /// <summary>
        /// Static, so every instance sees the same recorded name.
        /// </summary>
        public static string GetCurrentProjectName()
        {
            return currentProjectName;
        }

        public void RemoveRedliningForProject(Project project)
        {
            lock (lockObject)
            {
                XClSRedliningWrapper.RemovePlacements(project);
            }
        }

        public void SetRedliningForProject(string json, string projectName)
        {
            lock (lockObject)
            {
                // Null or empty JSON clears the recorded name.
                if (string.IsNullOrEmpty(json))
                {
                    currentProjectName = string.Empty;
                }
                else
                {
                    currentProjectName = projectName;
                }
            }
                
            // Looked up outside the lock; if no project matches, the name stays recorded but
            // nothing is applied.
            Project project = GetProject(projectName);
            if (project != null)
            {
                SetRedliningForProject(json, project);
            }
        }
    }
}
