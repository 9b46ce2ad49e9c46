/*
 * COM-visible bridge whose public methods the hosting web page calls to start, resume or cancel
 * project uploads and to work with redlining. Each call runs synchronously on the main thread
 * through the dispatcher. Upload calls are routed to one SingleProjectUploader per project name.
 * Uploaders that report Finished are removed before each lookup, so a project name gets a new
 * uploader only after its last one has finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Quadato.ObsaDex.WebView2WebControl;
using Quadato.Net;
using Newtonsoft.Json;
using System.Windows.Threading;

namespace Quadato.IxmeZo.StoreShareView.Upload
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class UploadService
    {
        Dispatcher dispatcher;

        /// <summary>
        /// Uploaders keyed by project name. Lookups and additions happen under a lock on this
        /// dictionary.
        /// </summary>
        private Dictionary<string, SingleProjectUploader> projectUploaders = new Dictionary<string, SingleProjectUploader>();
        EplWebView2WebControl webBrowser;

        public UploadService(EplWebView2WebControl webBrowser)
        {
            dispatcher = EMainThreadDispatcher.GetMainThreadDispatcher();
            this.webBrowser = webBrowser;
        }

        public string GetAssemblyVersion()
        {
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return fileVersionInfo.FileVersion;
        }

        /// <summary>
        /// Removes every finished uploader first, then returns the one left for the name, or null.
        /// </summary>
        SingleProjectUploader GetNotFinishedProjectUploader(string projectName)
        {
            List<string> finishedOnes = new List<string>();

            foreach(var kvp in projectUploaders)
            {
                var pu = kvp.Value;
                if(pu != null && pu.Finished)
                {
                    finishedOnes.Add(kvp.Key);
                }
            }

            foreach(var fo in finishedOnes)
            {
                projectUploaders.Remove(fo);
            }

            projectUploaders.TryGetValue(projectName, out SingleProjectUploader value);

            return value;
        }

        // called from JavaScript
        public string GetProject()
        {
            string result = string.Empty;
            
            dispatcher.Invoke(new Action(() =>
            {
            }));

            return result;
        }

        // called from JavaScript
        public int UploadProject(string jsonIn)
        {
            int nResult = 1;
            // Returns 1 when an unfinished uploader for this project name already exists or when
            // an exception occurred; otherwise it returns the result of
            // SingleProjectUploader.Upload.
            dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    ProjectUploadContext context = JsonConvert.DeserializeObject<ProjectUploadContext>(jsonIn);

                    bool isUploaderActive = false;
                    SingleProjectUploader projectUploader;
                    lock(projectUploaders)
                    {
                        // An uploader that is not finished means an upload of this project name is
                        // still running, so the new request is not started.
                        projectUploader = GetNotFinishedProjectUploader(context.Project.Name);
                        if(projectUploader == null)
                        {
                            projectUploader = new SingleProjectUploader(webBrowser);
                            projectUploaders[context.Project.Name] = projectUploader;
                        }
                        else
                        {
                            isUploaderActive = true;
                        }
                    }

                    if(projectUploader != null && !isUploaderActive)
                    {
                        nResult = projectUploader.Upload(context);
                    }
                }
                catch(Exception ex)
                {
                    Trace.TraceError("UploadProject failed: " + ex);
                }
            }));

            return nResult;
        }

        // called from JavaScript
        public int ContinueUploadProject(string jsonIn)
        {
            int nResult = 1;
            // Returns 1 while an uploader for the project name is still unfinished or an exception
            // occurred; otherwise it returns ContinueUpload's 0, 1 or 2.
            dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    ProjectUploadContext context = JsonConvert.DeserializeObject<ProjectUploadContext>(jsonIn);

                    bool isUploaderActive = false;
                    SingleProjectUploader projectUploader;
                    lock(projectUploaders)
                    {
                        projectUploader = GetNotFinishedProjectUploader(context.Project.Name);
                        if(projectUploader == null)
                        {
                            projectUploader = new SingleProjectUploader(webBrowser);
                            projectUploaders[context.Project.Name] = projectUploader;
                        }
                        else
                        {
                            isUploaderActive = true;
                        }
                    }

                    if(projectUploader != null && !isUploaderActive)
                    {
                        nResult = projectUploader.ContinueUpload(context);
                    }
                }
                catch(Exception ex)
                {
                    Trace.TraceError("ContinueUploadProject failed: " + ex);
                }
            }));

            return nResult;
        }

        // called from JavaScript
        public void CancelUploadProject(string jsonIn)
        {
            dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    ProjectUploadContext context = JsonConvert.DeserializeObject<ProjectUploadContext>(jsonIn);
                    lock(projectUploaders)
                    {
                        var uploader = GetNotFinishedProjectUploader(context.Project.Name);
                        if(uploader != null)
                        {
                            // Only an unfinished uploader can be canceled; for an unknown or
                            // finished project the call does nothing.
                            uploader.CancelUpload(context);
                        }
                    }
                }
                catch(Exception ex)
                {
                    Trace.TraceError("CancelUploadProject failed: " + ex);
                }
            }));
        }

        // called from JavaScript
        public void SetRedliningForProject(string redlinings, string projectName)
        {
            dispatcher.Invoke(new Action(() =>
            {
                // A new RedliningService is created for each call and runs on the main thread.
                RedliningService redliningService = new RedliningService();
                redliningService.SetRedliningForProject(redlinings, projectName);
            }));
        }

        // called from JavaScript
        public void OpenPageWithRedliningObject(string redlining, string projectName)
        {
            dispatcher.Invoke(new Action(() =>
            {
                RedliningService redliningService = new RedliningService();
                redliningService.OpenPageWithRedliningObject(redlining, projectName);
            }));
        }

        // called from JavaScript
        public void ShowRedlinings(bool show, string projectName)
        {
            dispatcher.Invoke(new Action(() =>
            {
                RedliningService redliningService = new RedliningService();
                redliningService.ShowRedlinings(show, projectName);
            }));
        }

        public string Execute(string action, string context)
        {
            dynamic resultDyn = null;

            dispatcher.Invoke(new Action(() =>
            {
                RedliningService redliningService = new RedliningService();
                resultDyn = redliningService.Execute(action, context);
            }));

            // A missing result is reported to the page as {"error":"NotFound"}.
            if(resultDyn == null)
                resultDyn = new { error = "NotFound" };

            var result = JsonConvert.SerializeObject(resultDyn);
            return result;
        }
    }
}
