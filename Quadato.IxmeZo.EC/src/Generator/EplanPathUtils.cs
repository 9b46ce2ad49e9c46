/*
 * Turns project and macro names into full paths. Path variables are substituted first, and names
 * that are still relative are placed under the host's project or macro directory. Both lookups run
 * inside a LockingStep, and Dispose releases the ProjectManager the directories come from.
 */
using System;
using System.IO;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;

namespace Quadato.IxmeZo.EC.Generator
{
    public sealed class EplanPathUtils : IEplanPathUtils, IDisposable
    {
        private readonly ProjectManager _projectManager;

        public EplanPathUtils()
        {
            _projectManager = new ProjectManager();
        }

        public string GetProjectFullPath(string targetProjectName)
        {
            string fullPath;
            using (new LockingStep())
            {
                fullPath = PathMap.SubstitutePath(targetProjectName);
                // Example: Demo stays relative after substitution and becomes <projects dir>\Demo.
                if (!Path.IsPathRooted(fullPath))
                {
                    fullPath = Path.Combine(_projectManager.Paths.Projects, fullPath);
                }
            }
            return fullPath;
        }

        public string GetMacroFullPath(string macroName)
        {
            string fullPath; 
            using (new LockingStep())
            {
                fullPath = PathMap.SubstitutePath(macroName);
                // The test is whether the file exists, not whether the path is rooted. A rooted
                // path to a missing file is still combined, and Path.Combine then returns it
                // unchanged because its second part is rooted.
                if (!File.Exists(fullPath))
                {
                    fullPath = Path.Combine(_projectManager.Paths.Macros, fullPath);
                }
            }
            return fullPath;
        }

        public void Dispose()
        {
            _projectManager.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
