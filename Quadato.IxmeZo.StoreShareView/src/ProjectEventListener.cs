/*
 * Reacts to host application events for project open, project close and application end,
 * subscribed once in the constructor. On open, redlinings are reset only when the opened project
 * matches the current redlining project. Pre-close records a per-project folder under the temp
 * "eview" directory, and post-close deletes it and clears that record, so pre-close must run first
 * for any cleanup to happen. At application end the whole "eview" folder is removed.
 */
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.IxmeZo.StoreShareView.Upload;
using System;
using System.IO;
using EventHandler = Quadato.DorvaLix.ApplicationFramework.EventHandler;

namespace Quadato.IxmeZo.StoreShareView
{
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    class ProjectEventListener
    {
        /// <summary>
        /// Each handler is bound to one host event name in the constructor and kept in a field for
        /// the listener's lifetime.
        /// </summary>
        private EventHandler openProjectEventHandler;
        private EventHandler preCloseProjectEventHandler;
        private EventHandler postCloseProjectEventHandler;
        private EventHandler closeAllEventHandler;

        /// <summary>
        /// Set by OnPreCloseProject and read and cleared by OnPostCloseProject; null or empty means
        /// no cleanup is pending.
        /// </summary>
        private string closedProjectDirectory;

        public ProjectEventListener()
        {
            openProjectEventHandler = new EventHandler("Eplan.EplApi.OnPostOpenProject");
            openProjectEventHandler.EplanEvent += new EventHandlerFunction(OnOpenProject);

            preCloseProjectEventHandler = new EventHandler("Eplan.EplApi.OnUserPreCloseProject");
            preCloseProjectEventHandler.EplanEvent += new EventHandlerFunction(OnPreCloseProject);

            postCloseProjectEventHandler = new EventHandler("onPostCloseProject");
            postCloseProjectEventHandler.EplanEvent += new EventHandlerFunction(OnPostCloseProject);

            closeAllEventHandler = new EventHandler("Eplan.EplApi.OnMainEnd");
            closeAllEventHandler.EplanEvent += new EventHandlerFunction(OnCloseAll);
        }

        private void OnOpenProject(IEventParameter iEventParameter)
        {
            var currentProjectName = RedliningService.GetCurrentProjectName();

            // An empty name means there is no current redlining project, so the event is ignored.
            if (!string.IsNullOrEmpty(currentProjectName))
            {
                var eventParameterString = new EventParameterString(iEventParameter);
                var projectManager = new Quadato.DorvaLix.DataModel.ProjectManager();
                var project = projectManager.GetProject(eventParameterString.String);

                // The reset runs only on a name match; for example, opening "A" while the current
                // project is "B" does nothing.
                if (project != null && project.ProjectName == currentProjectName)
                {
                    SingleProjectUploader.ResetRedliningsForProject(currentProjectName);
                }
            }
        }

        private void OnPreCloseProject(IEventParameter iEventParameter)
        {
            // The event string is treated as a path, so "C:\P\Plant1.x" gives "Plant1" and the
            // directory "<temp>eview\Plant1"; GetTempPath ends with a separator, so plain
            // concatenation works.
            var closedProjectName = Path.GetFileNameWithoutExtension(new EventParameterString(iEventParameter).String);
            var basePath = System.IO.Path.GetTempPath() + "eview";
            closedProjectDirectory = basePath + "\\" + closedProjectName;
        }

        private void OnPostCloseProject(IEventParameter iEventParameter)
        {
            if (!string.IsNullOrEmpty(closedProjectDirectory))
            {
                TryDeleteDirectory(closedProjectDirectory);

                // If the first attempt left the folder, for example because a file was still in
                // use, wait two seconds and try once more.
                if (Directory.Exists(closedProjectDirectory))
                {
                    System.Threading.Thread.Sleep(2000);
                    TryDeleteDirectory(closedProjectDirectory);
                }

                // Cleared even when both attempts failed, so a later post-close with no preceding
                // pre-close deletes nothing.
                closedProjectDirectory = null;
            }
        }

        private void OnCloseAll(IEventParameter iEventParameter)
        {
            var basePath = System.IO.Path.GetTempPath() + "eview";
            // The recursive delete covers any per-project folders that earlier cleanups left
            // behind.
            TryDeleteDirectory(basePath);
        }

        /// <summary>
        /// Deletes recursively and swallows every exception, so callers check Directory.Exists to
        /// see whether deletion succeeded.
        /// </summary>
        private void TryDeleteDirectory(string dir)
        {
            if (Directory.Exists(dir))
            {
                try
                {
                    Directory.Delete(dir, true);
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }
    }

}
