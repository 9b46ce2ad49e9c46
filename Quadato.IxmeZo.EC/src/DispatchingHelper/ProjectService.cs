/*
 * Forwards every project operation, such as listing, creating, opening, validating and restoring
 * from an archive, to an inner XEcTProjectService and runs each call on the thread owned by the
 * Dispatcher given to the constructor. Each method captures its result in a local variable that
 * the delegate assigns, then returns it once the dispatched call finishes. Dispose releases the
 * inner service and should be the last call made.
 */
using Quadato.EC.Contracts.Generator;
using Quadato.ECBridge;
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Quadato.IxmeZo.EC.DispatchingHelper {
    internal class ProjectService  :IProjectService,IDisposable {
        private IProjectService _serviceImplementation;
        private readonly Dispatcher _dispatcher;

        public ProjectService(Dispatcher dispatcher) {
            _dispatcher=dispatcher;
            _serviceImplementation=new XEcTProjectService();
        }

        public List<string> getOpenProjects(EProjectType projectType) {
            List<string> result=null;
            // Invoke blocks the caller until the delegate has run on the dispatcher's thread, so
            // result is already assigned when it is returned; every method below relies on this.
            _dispatcher.Invoke(() => result=_serviceImplementation.getOpenProjects(projectType));
            return result;
        }

        public bool createProject(string projectName,string templateName) {
            bool result=false;
            _dispatcher.Invoke(() => result=_serviceImplementation.createProject(projectName,templateName));
            return result;
        }

        public bool OpenProject(string projectFullPath) {
            var result=false;
            _dispatcher.Invoke(() => result=_serviceImplementation.OpenProject(projectFullPath));
            return result;
        }

        public bool IsValidProject(string prjName) {
            bool result=false;
            _dispatcher.Invoke(() => result=_serviceImplementation.IsValidProject(prjName));
            return result;
        }

        public bool IsValidSchematicProject(string prjName) {
            bool result=false;
            _dispatcher.Invoke(() => result=_serviceImplementation.IsValidSchematicProject(prjName));
            return result;
        }

        public string RestoreProjectIntoDirectoryFromArchive(string projectName,string projectDir,string archivePath) {
            string result=string.Empty;
            _dispatcher.Invoke(() => result=_serviceImplementation.RestoreProjectIntoDirectoryFromArchive(projectName,projectDir,archivePath));
            return result;
        }

        public void Dispose() {
            (_serviceImplementation as IDisposable)?.Dispose();
            _serviceImplementation=null;
            GC.SuppressFinalize(this);
        }

    }
}
