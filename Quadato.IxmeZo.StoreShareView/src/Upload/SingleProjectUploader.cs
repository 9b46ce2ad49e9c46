/*
 * Uploads a project to a web service while the project's publish files are being generated, and
 * reports progress to the hosting web page by dispatching DOM events through WebView2 controls.
 * Upload creates the project on the server, clears and fills a per-project temp folder through the
 * PublishProjectAction command, and then uploads either one zip archive or the single files; the
 * single files are partly queued by a file watcher while the publish action runs. ContinueUpload
 * resumes from what an earlier run left in that folder: project.txt, a zip archive and the log and
 * publish files of HttpUploader. Every upload path ends in TryFinishAsync or DeleteProjectAsync,
 * which set Finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Quadato.IxmeZo.StoreShareView.Extensions;
using Quadato.IxmeZo.StoreShareView.Model;
using Quadato.IxmeZo.StoreShareView.Upload.UploadItems;
using Quadato.ObsaDex.WebView2WebControl;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Quadato.IxmeZo.StoreShareView.Upload
{
    class SingleProjectUploader
    {
        /// <summary>
        /// Every browser registered through the constructor or SetWebBrowser, shared by all
        /// instances, so that ResetRedliningsForProject reaches each open page.
        /// </summary>
        static HashSet<EplWebView2WebControl> webBrowsers = new HashSet<EplWebView2WebControl>();

        private EplWebView2WebControl webBrowser;

        string lastChangedFile = string.Empty;
        private HttpUploader httpUploader;
        bool finished;
        /// <summary>
        /// Also true while no HttpUploader has been created. A new uploader, or one whose
        /// ContinueUpload stopped before creating one, therefore counts as finished, and
        /// UploadService drops such entries.
        /// </summary>
        public bool Finished
        {
            get { return finished || httpUploader == null; }
            private set { finished = value; }
        }

        public static void ResetRedliningsForProject(string projectName)
        {
            foreach(var webbrowser in webBrowsers)
            {
                // SerializeObject turns the name into a quoted and escaped JavaScript string, so
                // the detail becomes for example {projectName:"Plant 1"}.
                var eventDetails = "{projectName:" + JsonConvert.SerializeObject(projectName) + "}";
                var jsCode = "var event = document.createEvent(\"CustomEvent\");";
                jsCode += "event.initCustomEvent(\"ResetRedliningsForProject\", true, true, " + eventDetails + ");";
                jsCode += "document.dispatchEvent(event);";

                ExecuteJavaScript(webbrowser, jsCode);
            }
        }

        static void ExecuteJavaScript(EplWebView2WebControl webBrowser, string jsCode)
        {
            if(webBrowser != null && !String.IsNullOrEmpty(jsCode))
            {
                // Locking on the control keeps scripts from different threads from being started
                // on the same browser at the same time.
                lock(webBrowser)
                {
                    try
                    {
                        webBrowser.ExecuteScriptAsync(jsCode);
                    }
                    catch(Exception)
                    {
                        // When running the script throws, the page is reloaded as a fallback. If
                        // the reload also fails, that failure is ignored, so no caller ever sees
                        // an exception from here.
                        try
                        {
                            webBrowser.Reload();
                        }
                        catch(Exception)
                        {
                        }
                    }
                }
            }
        }

        public static void SetWebBrowser(EplWebView2WebControl webBrowser)
        {
            webBrowsers.Add(webBrowser);
        }

        public static void ReleaseWebBrowser(EplWebView2WebControl webBrowser)
        {
            webBrowsers.Remove(webBrowser);
        }

        public SingleProjectUploader(EplWebView2WebControl webBrowser)
        {
            SetWebBrowser(webBrowser);
            this.webBrowser = webBrowser;
        }

        /// <summary>
        /// Returns 1 when the project could not be created on the server or the publish action
        /// failed, and 0 once the file upload has been started. The upload itself then goes on
        /// asynchronously and ends by setting Finished.
        /// </summary>
        public int Upload(ProjectUploadContext context)
        {
            var project = context.Project;
            // The folder is deleted and created again, so files from an earlier run of the same
            // project name are not uploaded again.
            string fileDirectory = GetTempDirectory(project);
            if(Directory.Exists(fileDirectory))
                Directory.Delete(fileDirectory, true);
            Directory.CreateDirectory(fileDirectory);

            httpUploader = new HttpUploader(webBrowser, context, fileDirectory + "\\upload.log");
            var result = httpUploader.TryUploadProject(JsonConvert.SerializeObject(project));
            // A null result or a non-success HTTP status means there is no server project to
            // upload into.
            if(result == null || !result.Item2.IsSuccessStatusCode)
            {
                Finished = true;
                return 1;
            }

            project.Id = httpUploader.ProjectId;
            // project.txt stores the project with its server id, so ContinueUpload can rebuild it
            // after an interrupted run.
            File.WriteAllText(fileDirectory + "\\project.txt", JsonConvert.SerializeObject(project));

            var propertyListService = new PropertyListService();
            if(propertyListService.GetPropertyLists(context.ServiceUrlPropertyList))
                propertyListService.UpdateSettings();

            // A configured EPP file service URL selects the zip path, which uploads one archive
            // instead of single files.
            bool zipped = !String.IsNullOrEmpty(context.ServiceUrlEppFile);
            using(var watcher = new FileSystemWatcher(fileDirectory))
            {
                watcher.Changed += FileChanged;
                // The watcher only raises events on the single-file path; there FileChanged queues
                // files while the publish action is still writing them. It is disposed as soon as
                // the action returns.
                watcher.EnableRaisingEvents = !zipped;

                var ctx = new Quadato.DorvaLix.ApplicationFramework.ActionCallingContext();
                ctx.AddParameter("PROJECTNAME", project.Name);
                ctx.AddParameter("TARGETPATH", fileDirectory);
                // The publish action writes all project files into TARGETPATH. When it fails, the
                // project already created on the server is deleted again.
                if(!new Quadato.DorvaLix.ApplicationFramework.CommandLineInterpreter().Execute("PublishProjectAction", ctx))
                {
                    DeleteProjectAsync();
                    return 1;
                }
            }

            if(zipped)
                UploadZippedFiles(fileDirectory, project);
            else
                UploadFilesAsync(fileDirectory, project);

            return 0;
        }

        /// <summary>
        /// Returns 2 while queued items of this project still exist, 0 when an upload, a deletion
        /// or nothing more was needed, and 1 when there is nothing to resume. The last case covers
        /// a missing id, a missing temp folder, or more than one process with this process's name.
        /// </summary>
        public int ContinueUpload(ProjectUploadContext context)
        {
            int nResult = 1;
            var project = context.Project;
            var projectId = project.Id;

            string logFileDirectory = GetTempDirectory(project);

            string processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            // GetProcessesByName also finds the current process, so a length of 1 means no other
            // instance of the application is running.
            if(!String.IsNullOrEmpty(projectId) && Directory.Exists(logFileDirectory) && Process.GetProcessesByName(processName).Length == 1)
            {
                if(!UploadQueue.HasItemsOfProject(projectId))
                {
                    httpUploader = new HttpUploader(webBrowser, context, logFileDirectory + "\\upload.log", true);
                    httpUploader.ProjectId = projectId;

                    // When TryCheckPublishFile returns false, the half-uploaded server project is
                    // deleted instead of being resumed.
                    if(httpUploader.TryCheckPublishFile())
                    {
                        string projectJsonFile = logFileDirectory + "\\project.txt";
                        // The stored project is only used after an earlier run ended with an error
                        // code. Id, UniqueId and Name are taken over from the caller's project, so
                        // the server id and the temp folder name stay the same.
                        if(File.Exists(projectJsonFile) && httpUploader.PreviousErrorCode > 0)
                        {
                            var uniqueId = project.UniqueId;
                            var name = project.Name;

                            project = JsonConvert.DeserializeObject<Project>(File.ReadAllText(projectJsonFile));
                            project.Id = projectId;
                            project.UniqueId = uniqueId;
                            project.Name = name;
                        }
                        else
                        {
                            Finished = true;
                            return 0;   // this project has been successfully uploaded before, don't upload it again
                        }

                        // A leftover archive means the earlier run took the zip path. Otherwise
                        // the remaining single files in the folder are uploaded.
                        string zipFile = logFileDirectory + "\\" + project.Name + ".zip";
                        if(File.Exists(zipFile))
                        {
                            UploadZipFileAsync(zipFile, project);
                        }
                        else
                        {
                            UploadFilesAsync(logFileDirectory, project);
                        }
                    }
                    else
                        DeleteProjectAsync();

                    nResult = 0;
                }
                else
                    nResult = 2;  // upload is running in background
            }
            else
                Finished = true;

            return nResult;
        }

        /// <summary>
        /// Deletes the server project only while this uploader owns the given project id and items
        /// of it are still waiting in the queue; otherwise the call does nothing.
        /// </summary>
        public void CancelUpload(ProjectUploadContext context)
        {
            var projectId = context.Project.Id;
            if(!String.IsNullOrEmpty(projectId) && httpUploader != null && httpUploader.ProjectId == projectId && UploadQueue.HasItemsOfProject(projectId))
            {
                DeleteProjectAsync();
            }
        }

        void UploadZippedFiles(string fileDirectory, Project project)
        {
            // The archive is built in a sibling ".tmp" folder, so it is not part of the folder
            // being zipped, and is then moved into that folder.
            string zipTempDir = fileDirectory + ".tmp";
            if(Directory.Exists(zipTempDir))
            {
                Directory.Delete(zipTempDir, true);
            }

            Directory.CreateDirectory(zipTempDir);

            string zipFileName = zipTempDir + "\\" + project.Name + ".zip";
            string zipFileResult = fileDirectory + "\\" + project.Name + ".zip";
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(fileDirectory);
                // The file list is taken before zipping and leaves out project.txt. After the
                // archive exists, only these files are deleted, so project.txt and the zip stay
                // for ContinueUpload.
                var fileInfos = directoryInfo.GetFiles("*.*", SearchOption.AllDirectories).Where(file => file.Name != "project.txt").ToArray();

                ZipFile.CreateFromDirectory(fileDirectory, zipFileName);
                if(File.Exists(zipFileName))
                {
                    File.Move(zipFileName, zipFileResult);
                }

                // Source files are only deleted once the archive has reached its final place.
                if(File.Exists(zipFileResult))
                {
                    Directory.Delete(zipTempDir, true);

                    var zippedFileSizeKb = UploadItem.GetFileSizeInKb(zipFileResult);
                    httpUploader.UploadLogger.AddLogEntryDirect($"File '{Path.GetFileName(zipFileResult)}' ({zippedFileSizeKb} KB) created.");

                    foreach(var fileInfo in fileInfos)
                    {
                        fileInfo.Delete();
                        httpUploader.UploadLogger.AddLogEntryDirect($"File '{fileInfo.Name}' deleted.");
                    }
                }

                UploadZipFileAsync(zipFileResult, project);
            }
            catch(Exception e)
            {
                httpUploader.UploadLogger.AddLogEntryException("Upload ERROR '" + Path.GetFileName(zipFileResult) + "'", e);
                Finished = true;
                return;
            }
        }

        async void UploadZipFileAsync(string zipFileName, Project project)
        {
            try
            {
                // The archive is removed only after the upload reports success; otherwise it stays
                // for a later ContinueUpload.
                if(await httpUploader.UploadZipFileAsync(zipFileName))
                    File.Delete(zipFileName);
            }
            catch(Exception e)
            {
                httpUploader.UploadLogger.AddLogEntryException("Upload ERROR '" + Path.GetFileName(zipFileName) + "'", e);
            }

            // An unauthorized result leaves UploadStatus unchanged, so TryFinishAsync may skip the
            // status update and instead ask the page to continue the upload.
            if(httpUploader.ErrorCode != 0 && !httpUploader.Unauthorized)
            {
                project.UploadStatus = "failed";
            }

            await TryFinishAsync(httpUploader.FileDirectory, project);
        }

        async void UploadFilesAsync(string fileDirectory, Project project)
        {
            httpUploader.TryWriteLogFile();
            await httpUploader.TryUploadFilesFromDirectoryAsync(fileDirectory);

            // Removes any limit on the number of upload runners, so later uploads can use all of
            // them again.
            UploadQueue.LimitUploadRunners(false);

            // A cancel has already deleted the server project, so no status is sent.
            if(httpUploader.Canceled)
            {
                Finished = true;
                return;
            }

            bool uploadCompleted = httpUploader.IsCompleted();
            project.UploadStatus = uploadCompleted ? "uploaded" : "failed";

            await TryFinishAsync(fileDirectory, project);
        }

        /// <summary>
        /// Sends the final status to the server and cleans up the temp folder after a confirmed
        /// "uploaded". In every case it writes the log and publish files, sets Finished and
        /// notifies the page.
        /// </summary>
        async Task TryFinishAsync(string fileDirectory, Project project)
        {
            try
            {
                bool projectUpdated = false;
                // Missing or "started" status means there is no final result to report.
                if(!String.IsNullOrEmpty(project.UploadStatus) && project.UploadStatus != "started")
                {
                    var projectJson = JsonConvert.SerializeObject(project);

                    int i = 0;
                    // Up to 10 tries, with waits of 2000 * (i + 1) ms after each failed try: 2 s,
                    // 4 s, … up to 20 s, which is at most 110 s of waiting in all. The loop stops
                    // early once the server answers unauthorized.
                    while(i < 10 && !projectUpdated && !httpUploader.Unauthorized)
                    {
                        projectUpdated = await httpUploader.TryUpdateProjectAsync(projectJson);
                        if(!projectUpdated)
                        {
                            httpUploader.TryWriteLogFile();
                            await Task.Delay(2000 * (i + 1));
                        }

                        ++i;
                    }
                }

                // project.txt is deleted here, which makes a later ContinueUpload treat the
                // project as already uploaded.
                if(projectUpdated && project.UploadStatus == "uploaded")
                {
                    string projectJsonFile = fileDirectory + "\\project.txt";
                    if(File.Exists(projectJsonFile))
                    {
                        File.Delete(projectJsonFile);
                    }

                    projectJsonFile = fileDirectory + "\\project.json";
                    if(File.Exists(projectJsonFile))
                    {
                        File.Delete(projectJsonFile);
                    }

                    string externalFilesPath = fileDirectory + "\\external_files";
                    if(Directory.Exists(externalFilesPath))
                    {
                        Directory.Delete(externalFilesPath, true);
                    }
                }
            }
            catch(Exception e)
            {
                httpUploader.UploadLogger.AddLogEntryException("Exception in TryFinishAsync", e);
            }

            httpUploader.TryWriteLogFile(project.UploadStatus);
            httpUploader.TryWritePublishFile();

            Finished = true;

            // When unauthorized, the page gets a ContinueUploadEvent with the project id instead
            // of the finished event, and the log file is not uploaded.
            if(httpUploader.Unauthorized)
            {
                SendEventContinueUpload();
            }
            else
            {
                UpdateProjectList();
                httpUploader.TryUploadLogFileAsync(0);
            }
        }

        /// <summary>
        /// Setting Canceled before the awaits makes a second call only mark Finished, and makes
        /// UploadFilesAsync stop without a status update.
        /// </summary>
        async void DeleteProjectAsync()
        {
            if(httpUploader.Canceled)
            {
                Finished = true;
                return;
            }
            httpUploader.Canceled = true;

            // Queued items of the project are marked as skipped before the server project is
            // deleted.
            UploadQueue.SkipItemsOfProject(httpUploader.ProjectId);
            await httpUploader.TryDeleteProjectAsync();

            UpdateProjectList();
            Finished = true;
        }

        void UpdateProjectList()
        {
            var jsCode = "var event = document.createEvent(\"CustomEvent\");";
            // A plain event that bubbles and cannot be canceled, with no detail data.
            jsCode += "event.initEvent(\"UploadFinishedEvent\", true, false);";
            jsCode += "document.dispatchEvent(event);";

            ExecuteJavaScript(webBrowser, jsCode);
        }

        void SendEventContinueUpload()
        {
            // The project id is serialized as a JavaScript string literal, for example
            // {projectId:"42"}.
            var eventDetails = "{projectId:" + JsonConvert.SerializeObject(httpUploader.ProjectId) + "}";
            var jsCode = "var event = document.createEvent(\"CustomEvent\");";
            jsCode += "event.initCustomEvent(\"ContinueUploadEvent\", true, true, " + eventDetails + ");";
            jsCode += "document.dispatchEvent(event);";

            ExecuteJavaScript(webBrowser, jsCode);
        }

        /// <summary>
        /// Only .svg and .e3d files are queued, and the extension check ignores case. A file is
        /// queued only when a Changed event arrives for a different file, so repeated events for
        /// one file add it once. For example, a.svg, a.svg, b.svg queues a.svg once, and b.svg
        /// stays in lastChangedFile; the last file is never queued here.
        /// </summary>
        private void FileChanged(object sender, FileSystemEventArgs e)
        {
            string extension = Path.GetExtension(e.FullPath).ToLower();

            if(extension == ".svg" || extension == ".e3d")
            {
                if(!String.IsNullOrEmpty(lastChangedFile) && String.Compare(lastChangedFile, e.FullPath, true) != 0)
                    httpUploader.AddFileToUploadQueue(lastChangedFile);

                lastChangedFile = e.FullPath;
            }
        }

        /// <summary>
        /// GetTempPath ends with a separator, so the result is for example
        /// "&lt;temp&gt;\PublishProject\&lt;project name&gt;".
        /// </summary>
        string GetTempDirectory(Project project)
        {
            return System.IO.Path.GetTempPath() + "PublishProject\\" + project.Name;
        }
    }
}
