/*
 * Lets page script in WebView2 controls call Execute with an action name, a JSON context and a
 * callback. Execute runs the chosen project or master-data operation on the main-thread dispatcher
 * inside a host progress object built by InitProgress. It then returns the serialized result
 * through the callback. A static set of registered browsers, shared by every connector, lets
 * ExecuteJavaScript push script into every connected page. EManageViewConnector adds a browser to
 * that set and attaches a new connector as the "platformservice" host object; Release only removes
 * the browser from the set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Quadato.DorvaLix.ApplicationFramework;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.E3D;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.IxmeZo.EManage.Models;
using Quadato.IxmeZo.EManage.Models.DataPoints;
using Quadato.IxmeZo.EManage.Models.MasterData;
using Quadato.IxmeZo.EManage.Services;
using Quadato.IxmeZo.EManage.Utilities;
using Quadato.ObsaDex.WebView2WebControl;
using Quadato.ObsaDex.WebView2WebControl.HostObjects;
using Eplan.Net;
using LorroVo.Utils;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;

namespace Quadato.IxmeZo.EManage
{
    /// <summary>
    /// COM-visible with a dual class interface, so that WebView2's host-object bridge can expose
    /// the public methods to page script.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class EManageJsConnector
    {
        /// <summary>
        /// Static, so it is shared by every connector instance. Being a set, it keeps one entry
        /// when the same control is registered twice, which happens when
        /// EManageViewConnector.Connect registers before constructing.
        /// </summary>
        private static HashSet<EplWebView2WebControl> WebBrowsers = new HashSet<EplWebView2WebControl>(); // Webbrowsers we will execute and returns from
        private readonly Dispatcher dispatcher;
        /// <summary>
        /// Created per instance. Pause, cancel, resume and the scheme filter only see syncs that
        /// were started through this same connector.
        /// </summary>
        private MasterDataProgressService masterDataProgressService;
        /// <summary>
        /// Static and assigned only by the first connector constructed (??=), so the handler stays
        /// bound to that first instance.
        /// </summary>
        private static ProjectEventHandler projectEventHandler = null;
        public EManageJsConnector(EplWebView2WebControl webBrowser)
        {
            // The dispatcher comes from EMainThreadDispatcher, not from the calling thread, and
            // Execute marshals all of its work onto it.
            dispatcher = EMainThreadDispatcher.GetMainThreadDispatcher();
            masterDataProgressService = new MasterDataProgressService();
            SetWebBrowser(webBrowser);

            projectEventHandler ??= new ProjectEventHandler(this);
        }

        public string GetAssemblyVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        }

        public static void SetWebBrowser(EplWebView2WebControl webBrowser)
        {
            WebBrowsers.Add(webBrowser);
        }

        public static void ReleaseWebBrowser(EplWebView2WebControl webBrowser)
        {
            WebBrowsers.Remove(webBrowser);
        }

        /// <summary>
        /// Declared async void, so the caller gets no task back. The outcome reaches the page only
        /// through the callback, and exceptions inside the dispatched delegate become error results
        /// instead of escaping.
        /// </summary>
        public async void Execute(string action,
            string context,
            IJavascriptCallback callback)
        {
            EmanageActionResult? result = null;
            // The callback is replaced by the wrapper from Wv2.RegisterJsCallback before any use.
            // That wrapper is also what MasterDataService receives.
            callback = Wv2.RegisterJsCallback(callback);

            // Invoke blocks until the delegate finishes on the main thread, so result is already
            // assigned when the callback is awaited below.
            dispatcher.Invoke(delegate
            {
                Progress? progress = null;
                try
                {
                    // Parsing happens inside the try, so malformed context JSON yields the generic
                    // error result.
                    var eManageContext = EmanageContext.GenerateFromJson(context);
                    // The progress object is created before the switch, so the finally block ends
                    // and disposes it for every action, including queries that never show it.
                    progress = InitProgress(action, eManageContext);

                    switch (action)
                    {
                        case "UploadCurrentProject":
                            result = new ProjectService(eManageContext).UploadCurrentProject(progress);
                            break;
                        case "DownloadProject":
                            result = new ProjectService(eManageContext).DownloadAndOpenProject(progress);
                            break;
                        case "GetCurrentProjectInfo":
                            result = new ProjectService(eManageContext).GetCurrentProjectInfo();
                            break;
                        case "GetAllOpenProjectsInfo":
                            result = new ProjectService(eManageContext).GetAllOpenProjectsInfo();
                            break;
                        case "UploadFiles":
                            result = new ProjectService(eManageContext).UploadFiles(progress);
                            break;
                        case "GenericAction":
                            // GenericAction with no parameters answers "Unknown Action" without
                            // calling ProjectService.
                            if (eManageContext.Parameters == null
                                || eManageContext.Parameters.Count == 0) { result = new EmanageActionResult("Unknown Action"); break; }
                            // If "ActionName" is absent, actionName stays null and is still passed
                            // on.
                            eManageContext.Parameters.TryGetValue("ActionName", out var actionName);
                            result = new ProjectService(eManageContext).ExecuteGenericAction(actionName, progress);
                            break;
                        case "UploadMasterData":
                            result = new MasterDataService(eManageContext, callback, masterDataProgressService).UploadMasterData(progress);
                            break;
                        case "SynchronizeMasterData":
                            result = new MasterDataService(eManageContext, callback, masterDataProgressService).DownloadMasterData(progress);
                            break;
                        case "GetMasterDataSchemes":
                            // A snapshot of the syncs still running on this connector; their
                            // schemes are hidden from the list below.
                            var onGoingMasterDataSyncs = masterDataProgressService.GetAllProgress();
                            // Read-only schemes are dropped. The rest are turned into DTOs and
                            // filtered against running syncs, and the list is serialized as the
                            // result text.
                            var jsonData = JsonConvert.SerializeObject(new MasterDataSchemeProvider().GetAll()
                                .Where(scheme => !scheme.ReadOnly)
                                .Select(scheme => new MasterDataSchemeInfoDto(scheme))
                                .Where(dto =>
                                {
                                    // Names of fewer than seven characters cannot be stripped
                                    // below, so they are excluded.
                                    if (string.IsNullOrEmpty(dto.Name) || dto.Name.Length < 7)
                                        return false;

                                    // Removes the first six characters and the last one. For
                                    // example, a ten-character name gives Substring(6, 3), keeping
                                    // characters 6 to 8.
                                    string nameWithoutLangIdent = dto.Name.Substring(6, dto.Name.Length - 7);
                                    return !onGoingMasterDataSyncs.Any(p => p.MasterDataName == nameWithoutLangIdent);
                                })
                                .ToList());
                            result = new EmanageActionResult(jsonData);
                            break;
                        case "CancelMasterDataUpload":
                            // Cancel and pause act by MasterDataId on this instance's progress
                            // service only.
                            masterDataProgressService.CancelProgress(eManageContext.MasterDataId);
                            result = new EmanageActionResult("MasterDataCanceled");
                            break;
                        case "PauseMasterDataUpload":
                            masterDataProgressService.PauseProgress(eManageContext.MasterDataId);
                            result = new EmanageActionResult("MasterDataPaused");
                            break;
                        case "ResumeMasterDataUpload":
                            var onResumeMasterDataSync = masterDataProgressService.GetProgress(eManageContext.MasterDataId);
                            var onResumeMasterDataSyncService = new MasterDataService(eManageContext, callback, masterDataProgressService);
                            // The paused flag is cleared before restarting. Only the unsynced
                            // remainder is sent, and the existing cancellation token is reused, so
                            // a later cancel still reaches this run.
                            onResumeMasterDataSync.IsPaused = false;
                            onResumeMasterDataSyncService.SynchronizeMasterData(onResumeMasterDataSync.GetUnsyncedDiff(),
                                onResumeMasterDataSync.MasterDataId, onResumeMasterDataSync.GetCancellationToken());
                            result = new EmanageActionResult("Unknown Action");
                            break;
                        default:
                            result = new EmanageActionResult("Unknown Action");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The exception message goes to the host's message reporting, while the page
                    // receives only a generic text naming the action.
                    new BaseException(ex.Message, MessageLevel.Exception).FixMessage();
                    result = new EmanageActionResult($"An unexpected error occurred during the {action} operation.");
                }
                finally
                {
                    // If creating the progress object itself threw, progress is null and both
                    // calls are skipped.
                    progress?.EndPart(true);
                    progress?.Dispose();
                }
            });

            // Every switch branch and the catch assign result, so it is set by this point.
            await callback.ExecuteAsync(result.ToJson());
        }

        /// <summary>
        /// Broadcasts to every registered browser, not only the one that owns this connector.
        /// </summary>
        public void ExecuteJavaScript(string jsCode)
        {
            foreach (var webBrowser in WebBrowsers)
                ExecuteJavaScript(webBrowser, jsCode);
        }

        /// <summary>
        /// Empty script or a null control is ignored. The lock serializes calls per control.
        /// ExecuteScriptAsync is not awaited, so only exceptions thrown synchronously reach the
        /// catch, which reloads the page and ignores a failing reload.
        /// </summary>
        private static void ExecuteJavaScript(EplWebView2WebControl webBrowser, string jsCode)
        {
            if (webBrowser == null || string.IsNullOrEmpty(jsCode))
                return;

            lock (webBrowser)
            {
                try
                {
                    webBrowser.ExecuteScriptAsync(jsCode);
                }
                catch (Exception)
                {
                    try
                    {
                        webBrowser.Reload();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// The order is create, then decide visibility (which also calls
        /// ResourcesCulture.UseGuiLanguage), then set the title.
        /// </summary>
        private static Progress InitProgress(string action, EmanageContext eManageContext)
        {
            Progress progress = CreateProgress(action);
            DecideShowImmediately(action, eManageContext, progress);
            SetTitle(action, eManageContext, progress);
            return progress;
        }

        /// <summary>
        /// Returns true only when parameters exist and the value is present and non-empty. An empty
        /// stored value returns false, with value left as that empty string.
        /// </summary>
        private static bool TryGetParametersValue(EmanageContext eManageContext, string param, out string value)
        {
            if (eManageContext.Parameters != null && eManageContext.Parameters.Count > 0)
            {
                return eManageContext.Parameters.TryGetValue(param, out value) && !string.IsNullOrEmpty(value);
            }
            value = null;
            return false;
        }

        /// <summary>
        /// GenericAction shows the dialog only when a non-empty Title is given. The three query
        /// actions never show it, and every other action, unknown ones included, shows it at once.
        /// </summary>
        private static void DecideShowImmediately(string action, EmanageContext eManageContext, Progress progress)
        {
            switch (action)
            {
                case "GenericAction":
                    if (TryGetParametersValue(eManageContext, "Title", out string title))
                    {
                        progress.ShowImmediately();
                        ResourcesCulture.UseGuiLanguage();
                    }
                    break;
                case "GetMasterDataSchemes":
                case "GetCurrentProjectInfo":
                case "GetAllOpenProjectsInfo":
                    // no progress needed
                    break;
                default:
                    progress.ShowImmediately();
                    ResourcesCulture.UseGuiLanguage();
                    break;
            }
        }

        /// <summary>
        /// Actions without a case here, including the queries and unknown names, keep the progress
        /// object's default title.
        /// </summary>
        private static void SetTitle(string action, EmanageContext eManageContext, Progress progress)
        {
            switch (action)
            {
                case "UploadCurrentProject":
                    progress.SetTitle(Properties.Resources.IDS_SAVEADDITIOALLY_PROJECT);
                    break;
                case "DownloadProject":
                    progress.SetTitle(Properties.Resources.IDS_DOWNLOAD_PROJECT);
                    break;
                case "UploadFiles":
                    progress.SetTitle(Properties.Resources.IDS_UPLOADFILES);
                    break;
                case "GenericAction":
                    if (TryGetParametersValue(eManageContext, "Title", out string title))
                    {
                        progress.SetTitle(title);
                    }
                    break;
                case "UploadMasterData":
                    progress.SetTitle(Properties.Resources.IDS_UPLOADMASTERDATA);
                    break;
                case "SynchronizeMasterData":
                    progress.SetTitle(Properties.Resources.IDS_DOWNLOADMASTERDATA);
                    break;
            }
        }

        /// <summary>
        /// The two master-data transfers get the enhanced variant, and every other action the
        /// simple one; both allow cancelling.
        /// </summary>
        private static Progress CreateProgress(string action)
        {
            if (action == "UploadMasterData" || action == "SynchronizeMasterData")
            {
                return ProgressFactory.GenerateCancelableEnhancedProgress();
            }
            return ProgressFactory.GenerateCancelableProgress();
        }
    }

    /// <summary>
    /// Adapter through which the cloud-solutions view hands over its browser controls.
    /// </summary>
    public class EManageViewConnector : Quadato.IxmeZo.ECloudSolutionsView.IECloudConnectBrowser
    {
        public void Connect(EplWebView2WebControl webBrowser)
        {
            // A control whose CoreWebView2 is not yet created is skipped entirely, neither
            // registered nor given a host object.
            if (webBrowser?.CoreWebView2 == null)
                return;

            EManageJsConnector.SetWebBrowser(webBrowser);
            // Each Connect creates a fresh connector, and with it a separate master-data progress
            // tracker.
            webBrowser.CoreWebView2.AddHostObjectToScript("platformservice",
                new EManageJsConnector(webBrowser));
        }

        public void Release(EplWebView2WebControl webBrowser)
        {
            // Only removes the control from the broadcast set; the host object already added to
            // the page is left in place.
            EManageJsConnector.ReleaseWebBrowser(webBrowser);
        }
    }
}
