/*
 * Forwards each project service call to the host's project service on the given dispatcher's
 * thread and returns its answer.
 */
using Quadato.EC.Contracts.Generator;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Quadato.IxmeZo.ECCloud.DispatchingHelper
{
    internal class ProjectService : IProjectService
    {
        private readonly IProjectService _serviceImplementation = new XEcTProjectService();
        private readonly Dispatcher _dispatcher;

        public ProjectService(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public List<string> getOpenProjects(EProjectType projectType)
        {
            return _dispatcher.Invoke(() => _serviceImplementation.getOpenProjects(projectType));
        }

        public bool createProject(string projectName, string templateName)
        {
            return _dispatcher.Invoke(() => _serviceImplementation.createProject(projectName, templateName));
        }

        public bool OpenProject(string projectFullPath)
        {
            return _dispatcher.Invoke(() => _serviceImplementation.OpenProject(projectFullPath));
        }

        public bool IsValidProject(string prjName)
        {
            return _dispatcher.Invoke(() => _serviceImplementation.IsValidProject(prjName));
        }

        public bool IsValidSchematicProject(string prjName)
        {
            return _dispatcher.Invoke(() => _serviceImplementation.IsValidSchematicProject(prjName));
        }

        public string RestoreProjectIntoDirectoryFromArchive(string projectName, string projectDir, string archivePath)
        {
            return _dispatcher.Invoke(() => _serviceImplementation.RestoreProjectIntoDirectoryFromArchive(projectName, projectDir, archivePath));
        }
    }
}
