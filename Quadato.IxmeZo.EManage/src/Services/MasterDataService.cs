/*
 * Synchronizes one master data scheme between the local master data folders and its cloud entity,
 * in either direction. UploadMasterData and DownloadMasterData do the blocking, progress-dialog
 * part: they resolve the cloud entity, list local files, compute a diff list and register a
 * MasterDataSyncProgress with MasterDataProgressService. They then hand the diff list to
 * SynchronizeMasterData, which runs without the dialog and reports through that registered
 * progress object. Uploads are batched in the shared UploadPackage list until a size threshold is
 * reached. Progress events post JSON results to the JavaScript callback, and on upload they also
 * post progress to the cloud.
 */
using Quadato.DorvaLix.AF;
using Quadato.DorvaLix.Base;
using Quadato.IxmeZo.EManage.Exceptions;
using Quadato.IxmeZo.EManage.Interfaces;
using Quadato.IxmeZo.EManage.Models;
using Quadato.IxmeZo.EManage.Models.MasterData;
using Quadato.IxmeZo.EManage.Properties;
using Quadato.IxmeZo.EManage.Utilities;
using Quadato.ObsaDex.WebView2WebControl.HostObjects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Quadato.IxmeZo.EManage.Services
{
    /// <summary>
    /// Every call of the service shares the UploadPackage list and the two settings read at upload
    /// start, so one instance handles one synchronization at a time.
    /// </summary>
    public class MasterDataService
    {
        /// <summary>
        /// Built in the constructor from the same context and callback, so cloud calls and UI
        /// callbacks use one session.
        /// </summary>
        private readonly IEManageService eManageService;
        private readonly EmanageContext context;
        private readonly IJavascriptCallback callback;
        private readonly MasterDataProgressService masterDataProgressService;

        /// <summary>
        /// Read from the "MasterDataPackThreshold" setting at each upload start and passed to
        /// MasterDataFileInfo.Compress; it defaults to 0 when the setting is absent.
        /// </summary>
        private int FileSizeLimitUntilZip { get; set; }

        /// <summary>
        /// Byte threshold for sending queued uploads; with the default of 0, UploadMasterDataFile
        /// sends every file in its own request because any size total is at least 0.
        /// </summary>
        private int UploadPackageSize { get; set; }

        /// <summary>
        /// Payloads queued for the next batched upload; UploadMasterDataFile fills it, and
        /// UploadAsync plus CleanUpUploadPackage empty it.
        /// </summary>
        public List<MasterDataItemUploadPayload> UploadPackage { get; set; } = new List<MasterDataItemUploadPayload>();

        public MasterDataService(EmanageContext context, IJavascriptCallback callback, MasterDataProgressService masterDataProgressService)
        {
            this.context = context;
            this.callback = callback;
            this.masterDataProgressService = masterDataProgressService;
            this.eManageService = new EManageService(context, callback);
        }

        /// <summary>
        /// Prepares and starts a cloud upload and returns at once with the progress JSON, while
        /// SynchronizeMasterData keeps running in the background; the progress dialog is split into
        /// parts of 5, 10, 5 and 80, which add up to 100.
        /// </summary>
        public EmanageActionResult UploadMasterData(Progress progress)
        {
            // Declared outside the try so every catch block can remove a progress that was
            // registered under this entity's id; it stays null if the failure happens before the
            // entity is known.
            MasterDataEntityResponse masterData = null;
            try
            {
                // Both settings are read again on every upload, so a changed setting takes effect
                // on the next run without a new service instance.
                this.FileSizeLimitUntilZip = new Quadato.DorvaLix.Base.Settings().GetNumericSetting("USER.PrjManagementGUI.MasterDataPackThreshold", 0);
                this.UploadPackageSize = new Quadato.DorvaLix.Base.Settings().GetNumericSetting("USER.PrjManagementGUI.MasterDataUploadPackageSize", 0);
                ThrowIfProgressCanceled(progress);
                // Opens the first 5-part of the dialog and creates the cloud entity when it is
                // missing; the EndPart below closes that part after the cloud items are fetched.
                masterData = CreateMasterDataIfNotExist(progress);

                List<MasterDataItemResponse> cloudMasterDataItems = eManageService.GetAllMasterDataItems(masterData.Id);
                progress.EndPart();
                ThrowIfProgressCanceled(progress);

                progress.BeginPart(10, string.Empty);
                List<MasterDataFileInfo> masterDataFileInfos = GetLocalMasterDataFileInfoList(progress, context.MasterDataSchemeInfo.Data);
                ThrowIfProgressCanceled(progress);

                progress.BeginPart(5, string.Empty);
                // Passing true asks ComputeDiff for upload direction; an empty result ends the run
                // before any temp directory or progress is created.
                var masterDataDiffList = GetMasterDataDiffList(progress, masterDataFileInfos, cloudMasterDataItems, true);
                if (masterDataDiffList.Count == 0)
                {
                    return EmanageActionResult.Success("MasterDataUpToDate");
                }

                // A fresh GUID names this run's temp backup directory, so compression output from
                // different runs never shares a folder; the upload progress deletes it on cancel
                // or finish.
                string backupDirName = Guid.NewGuid().ToString();
                progress.BeginPart(80, string.Empty);
                CompressFilesBeforeUpload(masterDataDiffList, progress, backupDirName);

                var masterDataProgress = CreateUploadMasterDataProgress(masterData.Id, masterData.Name, backupDirName, masterDataDiffList);
                // Registration has to come before SynchronizeMasterData, because
                // SynchronizeMasterData and UploadAsync look the progress up by entity id.
                masterDataProgressService.TryRegisterUploadProgress(masterDataProgress);

                callback.ExecuteAsync(new EmanageActionResult(new MasterDataUploadStart(masterData.Id, masterData.Name).ToJson(), "MasterDataUploadStart").ToJson());

                // Not awaited: the two continuations below report the outcome through the callback
                // instead. A cancellation thrown from the token leaves the task Canceled rather
                // than Faulted or RanToCompletion, so neither continuation runs in that case.
                var task = SynchronizeMasterData(masterDataDiffList, masterData.Id, masterDataProgress.GetCancellationToken());
                task.ContinueWith((t) =>
                {
                    // On a fault the registered progress is removed, so the entity can be
                    // synchronized again.
                    masterDataProgressService.RemoveProgress(masterData?.Id);
                    callback.ExecuteAsync(EmanageActionResult.Failed("MasterDataCreateError").ToJson());
                }, TaskContinuationOptions.OnlyOnFaulted);

                task.ContinueWith((t) =>
                {
                    // Only envoke success if Masterdata was not cancelled meanwhile.
                    if (masterDataProgress.IsFinished)
                    {
                        return;
                    }

                    masterDataProgressService.RemoveProgress(masterData?.Id);
                    callback.ExecuteAsync(EmanageActionResult.Success("MasterDataPartialUploadSuccess").ToJson());
                }, TaskContinuationOptions.OnlyOnRanToCompletion);

                // The caller gets the progress snapshot right away; later updates arrive through
                // the OnProgressChanged callbacks.
                return new EmanageActionResult(masterDataProgress.ToJson(), "MasterDataUploadProgress");
            }
            catch (EManageActionException ex)
            {
                masterDataProgressService.RemoveProgress(masterData?.Id);
                return ex.EmanageActionResult;
            }
            catch (OperationCanceledException)
            {
                masterDataProgressService.RemoveProgress(masterData?.Id);
                return EmanageActionResult.Canceled;
            }
            catch (Exception)
            {
                masterDataProgressService.RemoveProgress(masterData?.Id);
                throw;
            }
        }

        /// <summary>
        /// Downloads cloud changes into the local folders after the user confirms a warning dialog;
        /// the dialog's parts of 10, 50 and 40 add up to 100, and the sync itself continues after
        /// the method returns.
        /// </summary>
        public EmanageActionResult DownloadMasterData(Progress progress)
        {
            List<MasterDataDiff> masterDataDiffList;
            var localMasterDataSchemeInfodto = this.context.MasterDataSchemeInfo;
            var cloudMasterDataEntityName = this.context.MasterDataCloudSchemeName;

            // Fails early when no local scheme of that name is known, before the user is asked
            // anything.
            if (new MasterDataSchemeProvider().GetScheme(localMasterDataSchemeInfodto.Name) == null)
            {
                return EmanageActionResult.Failed("MasterDataEntityNotFound", localMasterDataSchemeInfodto.Name);
            }

            var schemeName = localMasterDataSchemeInfodto.Name;

            string message = Resources.IDS_MASTERDATA_DECIDER_TEXT_1 + Environment.NewLine + Environment.NewLine + Environment.NewLine + schemeName + Environment.NewLine + Environment.NewLine + Environment.NewLine + Resources.IDS_MASTERDATA_DECIDER_TEXT_2;
            // Yes is both the default and the preselected answer; choosing No, or a progress that
            // is already canceled, returns Canceled before any folder is touched.
            var ret = new Decider().Decide(EnumDecisionType.eYesNoDecision, message, Resources.IDS_MASTERDATA_DECIDER_TITLE, EnumDecisionReturn.eYES, EnumDecisionReturn.eYES, "DecideDialog", false, EnumDecisionIcon.eWARNING);
            if (progress.Canceled() || ret == EnumDecisionReturn.eNO)
            {
                return EmanageActionResult.Canceled;
            }

            try
            {
                // Creates every configured master data folder first; a failure arrives as
                // FolderCreationException and is mapped to "MasterDataDirectoryCreationFailed"
                // below.
                this.CreateDirectoryIfNotExist(localMasterDataSchemeInfodto.Data);

                progress.BeginPart(10, string.Empty);
                List<MasterDataFileInfo> masterDataFileInfos = GetLocalMasterDataFileInfoList(progress, localMasterDataSchemeInfodto.Data);
                ThrowIfProgressCanceled(progress);

                progress.BeginPart(50, string.Empty);
                (MasterDataEntityResponse cloudMasterDataEntity, List<MasterDataItemResponse> cloudMasterDataItems) = GetMasterDataCloudInfo(progress, cloudMasterDataEntityName);
                ThrowIfProgressCanceled(progress);

                progress.BeginPart(40, string.Empty);
                // False selects download direction in ComputeDiff.
                masterDataDiffList = GetMasterDataDiffList(progress, masterDataFileInfos, cloudMasterDataItems, false);
                if (masterDataDiffList.Count == 0)
                {
                    return EmanageActionResult.Success("MasterDataUpToDate");
                }

                ThrowIfProgressCanceled(progress);

                var masterDataProgress = CreateMasterDataSyncProgress(cloudMasterDataEntity.Id, cloudMasterDataEntity.Name, "MasterDataSynchronizeSuccess", masterDataDiffList);
                progress.SetNeededSteps((int)masterDataProgress.TotalFiles);
                // Runs in addition to the handlers added by CreateMasterDataSyncProgress. When the
                // sync finishes, a new cancelable dialog steps once per diff while
                // CompleteDownload extracts archives or sets timestamps for each item.
                masterDataProgress.OnProgressFinished += (p) =>
                {
                    // The captured progress variable is replaced here, because the original dialog
                    // part has ended by the time the sync finishes.
                    progress = ProgressFactory.GenerateCancelableProgress();
                    progress.SetTitle(Resources.IDS_DOWNLOAD_PROJECT);
                    progress.ShowImmediately();
                    progress.SetNeededSteps(masterDataDiffList.Count);

                    for (int i = 0; i < masterDataDiffList.Count; i++)
                    {
                        this.ShowActionText(progress, DiffState.DeleteCloud, i, masterDataDiffList.Count);
                        // CompleteDownload reports failure by returning false, and that value is
                        // ignored here, so one bad item does not stop the loop.
                        this.CompleteDownload(this.context.MasterDataSchemeInfo.Data, masterDataDiffList[i]);

                        progress.Step(1);
                    }

                    progress.EndPart(true);

                    masterDataProgressService.RemoveProgress(p.MasterDataId);
                };

                masterDataProgressService.TryRegisterUploadProgress(masterDataProgress);
                callback.ExecuteAsync(new EmanageActionResult(new MasterDataUploadStart(cloudMasterDataEntity.Id, cloudMasterDataEntity.Name).ToJson(), "MasterDataUploadStart").ToJson());

                // Not awaited, so the method returns while files are still being downloaded;
                // failures show up only through the progress object and its events.
                SynchronizeMasterData(masterDataDiffList, cloudMasterDataEntity.Id, masterDataProgress.GetCancellationToken());

                ThrowIfProgressCanceled(progress);
                return new EmanageActionResult(masterDataProgress.ToJson(), "MasterDataUploadProgress");
            }
            catch (EManageActionException ex)
            {
                return ex.EmanageActionResult;
            }
            catch (OperationCanceledException)
            {
                return EmanageActionResult.Canceled;
            }
            catch (FolderCreationException ex)
            {
                var errorMessage = new BaseException(ex.Message, MessageLevel.Error);
                errorMessage.FixMessage();
                return EmanageActionResult.Failed("MasterDataDirectoryCreationFailed", localMasterDataSchemeInfodto.Name);
            }
        }

        /// <summary>
        /// Works through the diff list in order and returns false if any upload or download failed;
        /// deletes are not counted. The optional dialog progress is only stepped and labeled when
        /// one is passed.
        /// </summary>
        public async Task<bool> SynchronizeMasterData(List<MasterDataDiff> masterDataDiffList, string masterDataEntityId, CancellationToken cancellationToken, Progress progress = null)
        {
            bool isTotalSuccess = true;
            // The progress must already be registered for this entity id; both public entry points
            // register it before calling this method.
            var masterDataProgress = masterDataProgressService.GetProgress(masterDataEntityId);
            // Upload diffs whose files are still sitting in UploadPackage; they are only marked as
            // synced once the package has actually been sent.
            var packedDifs = new List<MasterDataDiff>();

            // Starts from the files already synced, so a resumed run continues counting where the
            // earlier run stopped.
            long syncCount = (long)masterDataProgress.SyncedFiles;
            long syncTotal = masterDataDiffList.Count;

            if (progress != null)
            {
                progress.SetTitle(Resources.IDS_SYNCHRONIZE_MASTERDATA_CLOUD);
                progress.SetNeededSteps((int)masterDataProgress.TotalFiles);
            }

            foreach (var masterDataDiff in masterDataDiffList)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Pause and cancel on the progress object end the loop quietly, with the result
                // gathered so far, while the token throws instead.
                if (masterDataProgress.IsCanceled || masterDataProgress.IsPaused || (progress != null && progress.Canceled()))
                {
                    return isTotalSuccess;
                }

                switch (masterDataDiff.DiffState)
                {
                    case DiffState.Upload:
                    case DiffState.UpdateCloud:
                        // Usually this only queues the file; it returns false only when a batch
                        // send triggered by this file fails, and in that case the diff is skipped
                        // for progress bookkeeping.
                        bool isSuccess = await UploadMasterDataFile(progress, masterDataDiff.MasterDataFileInfo, masterDataEntityId, cancellationToken);
                        isTotalSuccess &= isSuccess;
                        if (!isSuccess)
                        {
                            continue;
                        }

                        // A non-empty package after queuing means this file has not been sent yet,
                        // so its diff waits in packedDifs.
                        if (this.UploadPackage.Count > 0)
                        {
                            packedDifs.Add(masterDataDiff);
                        }

                        break;

                    case DiffState.DeleteCloud:
                        this.ShowActionText(progress, DiffState.DeleteCloud, syncCount, syncTotal);
                        this.DeleteCloudMasterDataDiffItem(masterDataDiff);
                        break;

                    case DiffState.Download:
                    case DiffState.UpdateLocal:
                        this.ShowActionText(progress, DiffState.Download, syncCount, syncTotal);
                        isTotalSuccess &= await this.DownloadMasterDataDiffItemAsync(this.context.MasterDataSchemeInfo.Data,masterDataDiff, cancellationToken);
                        break;

                    case DiffState.DeleteLocal:
                        this.ShowActionText(progress, DiffState.DeleteLocal, syncCount, syncTotal);
                        this.DeleteLocalMasterDataDiffItem(masterDataDiff);
                        break;
                }

                // After the last diff any remaining queued payloads are sent, so a package below
                // the size threshold still gets uploaded.
                if (masterDataDiffList.Last() == masterDataDiff)
                {
                    isTotalSuccess &= await this.UploadAsync(this.UploadPackage, cancellationToken);
                    this.CleanUpUploadPackage();
                }

                cancellationToken.ThrowIfCancellationRequested();

                syncCount++;
                if (progress != null)
                {
                    progress.Step(1);
                }

                // For upload diffs the synced list and count move only when the package is empty,
                // which is just after a send. For example, with files A and B queued and C
                // triggering the send, A and B come out of packedDifs and C is added, and
                // SyncedFiles jumps to syncCount.
                if (masterDataDiff.DiffState == DiffState.Upload || masterDataDiff.DiffState == DiffState.UpdateCloud)
                {
                    if (UploadPackage.Count == 0)
                    {
                        masterDataProgress.SyncedDiffs.AddRange(packedDifs);
                        masterDataProgress.SyncedDiffs.Add(masterDataDiff);
                        packedDifs = new List<MasterDataDiff>();
                        masterDataProgress.SyncedFiles = syncCount;
                    }
                }
                else
                {
                    // Deletes and downloads finish on their own, so each counts as synced at once.
                    masterDataProgress.SyncedDiffs.Add(masterDataDiff);
                    masterDataProgress.SyncedFiles++;
                }
            }

            return isTotalSuccess;
        }

        /// <summary>
        /// Wraps the diff list in a progress object whose events post JSON to the JavaScript
        /// callback and remove the registration from MasterDataProgressService on cancel or finish.
        /// </summary>
        private MasterDataSyncProgress CreateMasterDataSyncProgress(string masterDataId, string masterDataName, string successEmanageAction, List<MasterDataDiff> masterDataDiffList)
        {
            // Throttles UI updates: a change event only posts when the previous callback has
            // completed, so rapid changes are dropped instead of queued.
            Task callBackTask = null;

            var masterDataProgress = new MasterDataSyncProgress(masterDataId, masterDataName, masterDataDiffList);
            masterDataProgress.OnProgressChanged += (p) =>
            {
                if (callBackTask == null || callBackTask.IsCompleted)
                {
                    callBackTask = callback.ExecuteAsync(new EmanageActionResult(masterDataProgress.ToJson(), "MasterDataUploadProgress").ToJson());
                }
            };

            masterDataProgress.OnProgressCanceled += (p) =>
            {
                masterDataProgressService.RemoveProgress(p.MasterDataId);
            };

            masterDataProgress.OnProgressFinished += (p) =>
            {
                masterDataProgressService.RemoveProgress(p.MasterDataId);
                callback.ExecuteAsync(new EmanageActionResult(masterDataProgress.ToJson(), "MasterDataUploadProgress").ToJson());
                // The final progress snapshot is posted before the success action, so the UI shows
                // the finished counts before it gets the named result.
                callback.ExecuteAsync(EmanageActionResult.Success(successEmanageAction).ToJson());
            };

            return masterDataProgress;
        }

        /// <summary>
        /// Adds cloud-side progress reporting and temp-folder clean-up on top of
        /// CreateMasterDataSyncProgress's callback handlers, and uses "MasterDataUploadSuccess" as
        /// the finish result.
        /// </summary>
        private MasterDataSyncProgress CreateUploadMasterDataProgress(string masterDataId, string masterDataName, string backupDirName, List<MasterDataDiff> masterDataDiffList)
        {
            Task httpPostTask = null;

            // Random id under which this run's progress is posted to the cloud and later deleted
            // when the run is canceled.
            string progressId = Guid.NewGuid().ToString();
            var masterDataProgress = this.CreateMasterDataSyncProgress(masterDataId, masterDataName, "MasterDataUploadSuccess", masterDataDiffList);

            masterDataProgress.OnProgressChanged += (p) =>
            {
                // As with the UI callback, a new post is skipped while the previous HTTP post is
                // still running.
                if (httpPostTask != null && !httpPostTask.IsCompleted)
                {
                    return;
                }

                var masterDataProgressDto = new MasterDataPostProgressDto()
                {
                    MasterDataId = masterDataId,
                    MasterDataName = masterDataName,
                    ProgressId = progressId,
                    ProgressValue = Convert.ToDecimal(100f / p.TotalFiles * p.SyncedFiles),
                };

                httpPostTask = eManageService.PostMasterDataProgressAsync(masterDataProgressDto);
            };

            masterDataProgress.OnProgressCanceled += (p) =>
            {
                eManageService.DeleteMasterDataProgressAsync(progressId);
                // The compressed copies for this run live in the GUID-named backup folder; both
                // cancel and finish remove it.
                DeleteTempDirectory(backupDirName);
            };

            masterDataProgress.OnProgressFinished += (p) =>
            {
                var masterDataProgressDto = new MasterDataPostProgressDto()
                {
                    MasterDataId = masterDataId,
                    MasterDataName = masterDataName,
                    ProgressId = progressId,
                    ProgressValue = Convert.ToDecimal(100),
                };
                // Posts 100 on finish regardless of the last throttled value, so the cloud ends at
                // a complete state.
                eManageService.PostMasterDataProgressAsync(masterDataProgressDto);
                DeleteTempDirectory(backupDirName);
            };

            return masterDataProgress;
        }

        /// <summary>
        /// Turns a canceled dialog into OperationCanceledException, which the public methods catch
        /// and map to EmanageActionResult.Canceled.
        /// </summary>
        private void ThrowIfProgressCanceled(Progress progress)
        {
            if (progress.Canceled())
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Only Upload and UpdateCloud diffs are compressed; each gets an equal share of the
        /// enclosing part, for example 25 each when there are 4 files.
        /// </summary>
        private void CompressFilesBeforeUpload(List<MasterDataDiff> masterDataDiffList, Progress progress, string backupDirName)
        {
            var fileInfosToCompress = masterDataDiffList
                                        .Where((diff) => diff.DiffState == DiffState.Upload || diff.DiffState == DiffState.UpdateCloud)
                                        .Select((diff) => diff.MasterDataFileInfo)
                                        .ToList();

            float stepSize = 100f / fileInfosToCompress.Count;
            foreach (var masterDataFileInfo in fileInfosToCompress)
            {
                ThrowIfProgressCanceled(progress);

                progress.BeginPart(stepSize, Resources.IDS_PREPAREANDUPLOAD_ITEM);
                // Uses the threshold read at upload start and the run's backup folder name, which
                // DeleteTempDirectory later uses to find the folder again.
                masterDataFileInfo.Compress(FileSizeLimitUntilZip, backupDirName);
                progress.EndPart();
            }
        }

        /// <summary>
        /// Ends the part the caller opened, so callers open a part before calling and do not close
        /// it themselves.
        /// </summary>
        private List<MasterDataDiff> GetMasterDataDiffList(Progress progress, List<MasterDataFileInfo> masterDataFileInfos, List<MasterDataItemResponse> cloudMasterDataItems, bool isUpload)
        {
            progress.SetActionText(Resources.IDS_COMPUTE_DIFFERENCE);

            var masterdataDiffService = new MasterDataDiffService();
            var masterDataDiffList = masterdataDiffService.ComputeDiff(masterDataFileInfos, cloudMasterDataItems,isUpload);

            progress.EndPart();
            return masterDataDiffList;
        }

        /// <summary>
        /// Opens a 5-part and returns the cloud entity named after the local scheme, creating it
        /// when absent. The caller is responsible for ending the part.
        /// </summary>
        private MasterDataEntityResponse CreateMasterDataIfNotExist(Progress progress)
        {
            progress.BeginPart(5, string.Empty);
            progress.SetActionText(Resources.IDS_GET_CLOUD_MASTERDATA);
            string schemeName = context.MasterDataSchemeInfo.Name;
            var masterData = GetMasterDataEntity(schemeName);

            if (masterData == null)
            {
                (MasterDataEntityResponse responseList, HttpStatusCode createResponseStatus) = eManageService.CreateMasterData(schemeName);

                // Only 200 counts as a successful create; 409, 403 and all other statuses throw
                // EManageActionException with a prepared failure result.
                if (createResponseStatus == HttpStatusCode.OK)
                {
                    return responseList;
                }
                else if (createResponseStatus == HttpStatusCode.Conflict)
                {
                    throw new EManageActionException(EmanageActionResult.Failed("MasterDataCreateConflict", schemeName));
                }
                else if (createResponseStatus == HttpStatusCode.Forbidden)
                {
                    throw new EManageActionException(EmanageActionResult.Failed("ForbiddenOperation", schemeName));
                }
                else
                {
                    throw new EManageActionException(EmanageActionResult.Failed("MasterDataCreateError", schemeName));
                }
            }

            return masterData;
        }

        /// <summary>
        /// Returns the first cloud entity whose name matches exactly, or null when none does; a
        /// null list from the service means the request itself failed.
        /// </summary>
        private MasterDataEntityResponse GetMasterDataEntity(string schemeName)
        {
            var (masterDataEntityList, httpStatusCode) = eManageService.GetAllMasterData();

            if (masterDataEntityList == null)
            {
                // Forbidden is reported separately so the UI can show a permission message rather
                // than a generic read error.
                if (httpStatusCode == HttpStatusCode.Forbidden)
                {
                    throw new EManageActionException(EmanageActionResult.Failed("ForbiddenOperation"));
                }
                else
                {
                    throw new EManageActionException(EmanageActionResult.Failed("MasterDataReadError"));
                }
            }

            return masterDataEntityList.FirstOrDefault((masterData) => masterData.Name == schemeName);
        }

        /// <summary>
        /// Download-side lookup: unlike the upload path, a missing cloud entity is an error here
        /// rather than something to create. It ends the caller's part.
        /// </summary>
        private (MasterDataEntityResponse, List<MasterDataItemResponse>) GetMasterDataCloudInfo(Progress progress, string schemeName)
        {
            progress.SetActionText(Resources.IDS_GET_CLOUD_MASTERDATA);

            var masterData = GetMasterDataEntity(schemeName);
            if (masterData == null)
            {
                throw new EManageActionException(EmanageActionResult.Failed("MasterDataEntityNotFound", schemeName));
            }

            var masterDataItems = eManageService.GetAllMasterDataItems(masterData.Id);

            progress.EndPart();
            return (masterData, masterDataItems);
        }

        /// <summary>
        /// Only the MD_PROJECTS category is scanned. Files are counted first so the dialog knows
        /// how many steps to expect before the infos are gathered; the method ends the caller's
        /// part.
        /// </summary>
        private List<MasterDataFileInfo> GetLocalMasterDataFileInfoList(Progress progress, Dictionary<MasterDataPath, string> schemeInfoData)
        {
            var masterDataFileInfoProvider = new MasterDataFileInfoProvider(progress);
            var masterDataPaths = new List<MasterDataPath>() { MasterDataPath.MD_PROJECTS };

            var masterDataFileCount = masterDataFileInfoProvider.GetMasterDataFileCount(schemeInfoData, masterDataPaths);
            progress.SetNeededSteps(masterDataFileCount);

            var masterDataFileInfos = masterDataFileInfoProvider.GetMasterDataFileInfos(schemeInfoData, masterDataPaths);
            progress.EndPart();

            return masterDataFileInfos;
        }

        /// <summary>
        /// Sends all queued payloads in one request and moves SyncedFiles forward as the request
        /// progresses; an empty list returns true without a request.
        /// </summary>
        private async Task<bool> UploadAsync(List<MasterDataItemUploadPayload> uploadPayloads, CancellationToken cancellationToken)
        {
            bool isSuccess = true;

            if (uploadPayloads.Count() != 0)
            {
                // Every payload in a package comes from the same synchronization, so the first
                // payload's entity id identifies the progress.
                string masterDataEntityId = uploadPayloads[0].MasterDataEntityId;
                var masterDataProgress = this.masterDataProgressService.GetProgress(masterDataEntityId);
                double currentSynced = masterDataProgress.SyncedFiles;
                // Turns request percent into fractional files: with 4 already synced, 3 payloads
                // and 50 percent, SyncedFiles becomes 5.5; a report of 100 is left to the success
                // branch.
                Action<double> perUploadAction = new Action<double>(
                       (double p) =>
                       {
                           if (p < 100)
                           {
                               masterDataProgress.SyncedFiles = currentSynced + (uploadPayloads.Count * p / 100);
                           }
                       });

                // A null result means failure, and SyncedFiles keeps its last fractional value; on
                // success it lands exactly on the count before the send plus the package size.
                if (await eManageService.MasterDataItemsFileUpload(uploadPayloads, perUploadAction, cancellationToken) == null)
                {
                    isSuccess = false;
                }
                else
                {
                    masterDataProgress.SyncedFiles = currentSynced + uploadPayloads.Count;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Removes the cloud item using the entity and item ids taken from the diff's cloud
        /// response.
        /// </summary>
        private void DeleteCloudMasterDataDiffItem(MasterDataDiff masterDataDiff)
        {
            eManageService.DeleteMasterDataItem(masterDataDiff.MasterDataItemResponse.MasterDataEntityId, masterDataDiff.MasterDataItemResponse.Id);
        }

        private void DeleteLocalMasterDataDiffItem(MasterDataDiff masterDataDiff)
        {
            this.DeleteFile(masterDataDiff.MasterDataFileInfo.AbsolutePath);
        }

        /// <summary>
        /// Every folder in the scheme is created after PathMap substitution and conversion to
        /// backslashes; the last path tried is kept so the error message can name it.
        /// </summary>
        private void CreateDirectoryIfNotExist(Dictionary<MasterDataPath, string> data)
        {
            var substitutedDirPath = string.Empty;
            try
            {
                foreach (KeyValuePair<MasterDataPath, string> path in data)
                {
                    substitutedDirPath = PathMap.SubstitutePath(path.Value).Replace("/", @"\");
                    if (!Directory.Exists(substitutedDirPath))
                    {
                        Directory.CreateDirectory(substitutedDirPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // "%1" and "%2" in the resource text are replaced by the folder path and the
                // original error message.
                throw new FolderCreationException(Resources.IDS_MASTERDATA_CREATE_FOLDER_ERROR.Replace("%1", substitutedDirPath).Replace("%2", ex.Message), ex);
            }
        }

        /// <summary>
        /// Finalizes a downloaded item: archives are extracted and then deleted, and plain files
        /// get the cloud LastEdited as access and write time. Any exception becomes a false result.
        /// </summary>
        private bool CompleteDownload(Dictionary<MasterDataPath, string> data, MasterDataDiff masterDataDiff)
        {
            bool isSuccess = true;
            try
            {
                var filePath = this.GetMasterDataPath(data, masterDataDiff);
                if(masterDataDiff.MasterDataItemResponse.ShouldExtract)
                {
                    MasterDataCompressionUtility.ExtractItem(filePath, masterDataDiff.MasterDataItemResponse.LastEdited);
                    this.DeleteFile(filePath);
                }
                else
                {
                    if(File.Exists(filePath))
                    {
                        File.SetLastAccessTime(filePath, masterDataDiff.MasterDataItemResponse.LastEdited);
                        File.SetLastWriteTime(filePath, masterDataDiff.MasterDataItemResponse.LastEdited);
                    }
                }
            }
            catch (Exception)
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Builds the local file path for a cloud item from its category folder, relative path and
        /// name, and throws when the result would fall outside that folder.
        /// </summary>
        private string GetMasterDataPath(Dictionary<MasterDataPath, string> data, MasterDataDiff masterDataDiff)
        {
            var masterDataPath = MasterDataCategoryMapper.ConvertPssCategoryTypeToMasterDataPath(masterDataDiff.MasterDataItemResponse.CategoryType);

            // Both lookups can throw: the nullable category has no value, or the scheme has no
            // folder for it; callers catch this and report failure.
            var baseDirPath = PathMap.SubstitutePath(data[masterDataPath.Value]);
            var filePath = (baseDirPath + masterDataDiff.MasterDataItemResponse.Path + masterDataDiff.MasterDataItemResponse.Name).Replace("/", "\\");

            var fullBaseDirPath = string.IsNullOrEmpty(baseDirPath)
                ? Directory.GetCurrentDirectory()
                : Path.GetFullPath(baseDirPath.Replace("/", "\\"));
            // The trailing backslash stops a sibling folder from passing the prefix test, for
            // example "C:\MD2\x" against base "C:\MD".
            fullBaseDirPath = fullBaseDirPath.TrimEnd('\\') + "\\";

            var fullFilePath = Path.GetFullPath(filePath);
            // Resolves "..": base "C:\MD\" with item path "..\" and name "x" gives "C:\x", which
            // does not start with "C:\MD\" and throws.
            if (!fullFilePath.StartsWith(fullBaseDirPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("The master data item path lies outside of its master data folder.");
            }

            return filePath;
        }

        /// <summary>
        /// Downloads one cloud item into the folder its local path would sit in, creating that
        /// folder first. The request URL is built by filling the two id placeholders of the
        /// context's SAS URL template, and any exception returns false.
        /// </summary>
        private async Task<bool> DownloadMasterDataDiffItemAsync(Dictionary<MasterDataPath, string> data, MasterDataDiff masterDataDiff, CancellationToken cancellationToken)
        {
            var isSuccess = true;
            try
            {
                var path = this.GetMasterDataPath(data, masterDataDiff);
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }

                var downloadUrl = this.context.MasterDataItemGetSasUrl
                                         .Replace("{masterDataEntityId}", masterDataDiff.MasterDataItemResponse.MasterDataEntityId)
                                         .Replace("{masterDataItemId}", masterDataDiff.MasterDataItemResponse.Id);

                await Task.Run(async () =>
                {
                    await this.eManageService.DownloadFileAsync(downloadUrl, Path.GetDirectoryName(path),null,null, cancellationToken);
                });
            }
            catch (Exception)
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Labels the dialog with a counter; with syncCount 3 and syncTotal 10 the "%1" and "%2"
        /// placeholders become 3 and 10. A null progress or an unlisted state changes nothing.
        /// </summary>
        private void ShowActionText(Progress progress, DiffState diffState, long syncCount, long syncTotal)
        {
            if (progress == null)
            {
                return;
            }

            string actionText = string.Empty;
            switch (diffState)
            {
                case DiffState.Download:
                    {
                        actionText = Resources.IDS_STATUS_PROGRESSBAR_DOWNLOAD;
                        break;
                    }

                case DiffState.DeleteCloud:
                case DiffState.DeleteLocal:
                    {
                        actionText = Resources.IDS_STATUS_PROGESSBAR_DELETE;
                        break;
                    }

                case DiffState.Upload:
                case DiffState.UpdateCloud:
                case DiffState.UpdateLocal:
                    {
                        actionText = Resources.IDS_STATUS_PROGESSBAR_UPLOAD;
                        break;
                    }

                default:
                    {
                        return;
                    }
            }

            actionText = actionText.Replace("%1", syncCount.ToString()).Replace("%2", syncTotal.ToString());
            progress.SetActionText(actionText);
        }

        /// <summary>
        /// Queues one local file as an upload payload and sends the whole package once the size
        /// total reaches UploadPackageSize; it returns true when the file was only queued.
        /// </summary>
        private async Task<bool> UploadMasterDataFile(Progress progress, MasterDataFileInfo masterDataItem, string masterDataEntityId, CancellationToken cancellationToken)
        {
            bool isSuccess = true;
            var masterDataProgress = this.masterDataProgressService.GetProgress(masterDataEntityId);

            MasterDataItemUploadPayload masterDataItemUploadPayload = new MasterDataItemUploadPayload(
                    masterDataItem.AbsolutePath,
                    MasterDataCategoryMapper.ConvertMasterDataPathToPssCategoryType(masterDataItem.MasterDataPath),
                    masterDataItem.SubPath,
                    masterDataEntityId,
                    masterDataItem.LastModificationDate.ToUniversalTime().ToString("o"),
                    masterDataItem.IsBackedUp,
                    masterDataItem.Name,
                    masterDataItem.Size);

            UploadPackage.Add(masterDataItemUploadPayload);
            if (GetPackageSize() + masterDataItem.Size >= UploadPackageSize)
            {
                this.ShowActionText(progress, DiffState.Upload, (int)masterDataProgress.SyncedFiles, (long)masterDataProgress.TotalFiles);
                isSuccess = await UploadAsync(UploadPackage, cancellationToken);
                // The package is cleared whether or not the send succeeded, so payloads from a
                // failed batch are not sent again.
                CleanUpUploadPackage();
            }

            return isSuccess;
        }

        /// <summary>
        /// Total of the Size values of all queued payloads.
        /// </summary>
        private long GetPackageSize()
        {
            long fileSizeTotal = 0;

            for (int i = 0; i < UploadPackage.Count; i++)
            {
                fileSizeTotal += UploadPackage[i].Size;
            }

            return fileSizeTotal;
        }

        /// <summary>
        /// Removes the run's backup folder under the system temp path; delete errors go to an
        /// assert instead of stopping the sync's clean-up.
        /// </summary>
        private void DeleteTempDirectory(string backupDirName)
        {
            string tempDirPath = System.IO.Path.GetTempPath() + @"EPLAN\Backups\" + backupDirName;
            if (Directory.Exists(tempDirPath))
            {
                try
                {
                    Directory.Delete(tempDirPath, true);
                }
                catch (Exception ex)
                {
                    new EplAssert().Assert(false, ex.Message);
                }
            }
        }

        /// <summary>
        /// Missing files are ignored, and delete errors are only asserted, so callers carry on.
        /// </summary>
        private void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    new EplAssert().Assert(false, ex.Message);
                }
            }
        }

        /// <summary>
        /// The on-disk files of payloads flagged ShouldExtract are deleted before the list is
        /// emptied; other payloads' files are kept.
        /// </summary>
        private void CleanUpUploadPackage()
        {
            for (int i = 0; i < UploadPackage.Count; i++)
            {
                if (UploadPackage[i].ShouldExtract)
                {
                    this.DeleteFile(UploadPackage[i].FilePath);
                }
            }

            UploadPackage.Clear();
        }
    }
}
