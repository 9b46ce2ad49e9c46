/*
 * Downloads the items of a manifest's packages one package at a time into a download directory,
 * and keeps progress figures that a bound view can display. AddToDownloadAsync fills
 * DownloadState.DownloadList and starts DownloadAsync, whose loop takes each package from
 * GetItemToDownload and runs Download on a worker thread. Download calls DownloadItem for each
 * item; DownloadItem starts a WebClient transfer through DownloadFile and blocks on the WebClient
 * monitor until Completed pulses it. ProgressChanged turns the WebClient byte counts into speed,
 * time-left and size figures at most once per second, and UpdateLabels turns the file counters
 * into the percentage and the finished state that sets ReadyToImport. Pausing and resuming go
 * through DownloadState.Paused and the DownloadState.Locker monitor, and a timer shows a
 * no-connection label when progress stalls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Quadato.DorvaLix.Base;
using LorroVo.Utils.AsyncDownloader.Commands;
using LorroVo.Utils.AsyncDownloader.Models;
using LorroVo.Utils.MVVM;
using Quadato.DorvaLix.Base.Internal;
using LorroVo.Utils.Properties;

namespace LorroVo.Utils.AsyncDownloader
{
    /// <summary>
    /// Each property setter below calls MVVMBase.NotifyPropertyChanged, so every assignment through
    /// a property raises a change notification, private properties included. Assigning a backing
    /// field directly skips that notification.
    /// </summary>
    public class AsyncDownloader : MVVMBase
    {
        public ICommand PauseCommand { get; set; } = null;
        public ICommand ResumeCommand { get; set; } = null;

        public ICommand ImportCommand { get; set; } = null;
        public ICommand CancelCommand { get; set; } = null;
        public ICommand StoreDownloadStateCommand { get; set; } = null;
        public ICommand RestoreDownloadStateCommand { get; set; } = null;
        /// <summary>
        /// Set by DownloadAsync while its loop runs, so AddToDownload starts a new loop only when
        /// none is active; it is cleared when the loop ends because no package is left.
        /// </summary>
        private bool _isDownloaderRunning = false;

        /// <summary>
        /// Time of the last WebClient progress event; the connection timer compares it with the
        /// current time, and DownloadAsync sets it at start so the 10-second stall check counts
        /// from then.
        /// </summary>
        private DateTime _lastProgressChanged;
        /// <summary>
        /// Start of the current speed-measuring interval; DateTime.MinValue means no interval has
        /// started yet, and ProgressChanged then starts one at its first event.
        /// </summary>
        private DateTime _lastSpeedUpdate;
        private readonly Stopwatch _sw = new Stopwatch();
        /// <summary>
        /// Static, so one lock object is shared by every instance; it guards
        /// _previouslyRecievedBytes and the byte accounting in ProgressChanged against the reset in
        /// DownloadFile.
        /// </summary>
        private static readonly object Object = new Object();
        /// <summary>
        /// WebClient reports cumulative bytes for the current file; this holds the last reported
        /// value so that only the increase since the previous event is added to BytesRecieved. It
        /// goes back to 0 for each new file.
        /// </summary>
        private long _previouslyRecievedBytes = 0;
        private string _speed = null;
        private double _percentage = 0;
        private string _label = null;
        private string _info = null;
        private string _timeLeft = null;
        private string _filesLeft = null;
        private string _downloadSize = null;
        private int _filesToDownload = 0;
        private int _downloadedFiles = 0;
        private int _errorFiles = 0;
        private DownloadStateModel _downloadStateModel = new DownloadStateModel();
        private long _filesToDownloadSize = 0;
        private WebClient _webClient = null;
        private bool _readyToImport = false;
        private long _downloadedFilesSize = 0;
        /// <summary>
        /// Rolling histories: ProgressChanged averages the last 10 speed samples and the last 5
        /// time-left estimates; both lists are cleared when a run ends and in CleanUp.
        /// </summary>
        private List<double> _downloadSpeeds = new List<double>();
        private List<double> _downloadTimes = new List<double>();
        /// <summary>
        /// Locators of items already handled, either stored by Download or written off by
        /// OnDownloadPackageError, so the same item is not counted as corrupted twice.
        /// </summary>
        private List<string> _processedPackageItems = new List<string>();
        private long _bytesRecieved = 0;
        private bool _verifyChecksum = false;
        private long _corruptedFilesSize = 0;
        private Timer _connectionTimer = null;

        /// <summary>
        /// Download state data
        /// </summary>
        public DownloadStateModel DownloadState
        {
            get => _downloadStateModel;
            internal set
            {
                _downloadStateModel = value;
                NotifyPropertyChanged("DownloadState");
            }
        }

        public AsyncDownloader()
        {
            // Sets the resources culture info.
            ResourcesCulture.UseGuiLanguage();
            // Setting the counters through their properties raises change notifications, so a
            // bound view starts from 0 of 0 files.
            FilesToDownload = 0;
            DownloadedFiles = 0;

            PauseCommand = new PauseCommand(this);
            ResumeCommand = new ResumeCommand(this);
            ImportCommand = new ImportCommand(this);
            CancelCommand = new CancelCommand(this);
            StoreDownloadStateCommand = new StoreDownloadStateCommand(this);
            RestoreDownloadStateCommand = new RestoreDownloadStateCommand(this);
            // The timer first fires after 10 seconds and then every second, calling the
            // object-parameter overload of CheckInternetConnection for as long as the instance
            // lives.
            _connectionTimer = new Timer(CheckInternetConnection, null, 10000, 1000);
        }

        /// <summary>
        /// Waits until a network connection is available.
        /// </summary>
        private void CheckInternetConnection()
        {
            // Blocks the calling thread, polling once per second, until the system reports an
            // available network; meanwhile Label shows the no-connection text. DownloadFile calls
            // this right before each transfer, so no transfer is started while offline. The label
            // is not restored here; the next progress update or UpdateLabels overwrites it.
            while (!NetworkInterface.GetIsNetworkAvailable())
            {
                Label = Resources.IDS_NO_INTERNET_CONNECTION;
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Timer callback: shows the no-connection label when no progress event arrived for more
        /// than 10 seconds, the download is neither paused nor cancelled, and at least one package
        /// is still InProgress or InQueue. Example: last progress 11 seconds ago with one package
        /// InQueue sets the label. It only changes the label; the running transfer keeps waiting.
        /// </summary>
        private void CheckInternetConnection(object obj)
        {
            // No progress for more than 10 seconds while packages are still waiting
            // means that the connection is lost.
            if ((DateTime.Now - _lastProgressChanged).TotalSeconds > 10
                && !DownloadState.Paused && !DownloadState.Cancelled)
            {
                if (DownloadState.DownloadList
                     .Any(item => item.DownloadStatus == DownloadPackage.Status.InProgress ||
                     item.DownloadStatus == DownloadPackage.Status.InQueue))
                {
                    Label = Resources.IDS_NO_INTERNET_CONNECTION;
                }
            }
        }

        /// <summary>
        /// Sets the _downloadStateModel.DownloadList asynchronously from a Manifest object
        /// </summary>
        public async void AddToDownloadAsync(Manifest manifest)
        {
            // A null manifest is reported and nothing is queued; otherwise the work runs on a
            // thread-pool thread. The method is async void, so callers cannot await it and see
            // failures only through DownloadHelper reports.
            if (manifest == null)
            {
                DownloadHelper.AsyncDownloaderError(Resources.IDS_ERR_NO_MANIFEST);
                return;
            }
            await Task.Run(() => AddToDownload(manifest));
        }

        /// <summary>
        /// Sets the _downloadStateModel.DownloadList from a Manifest object
        /// </summary>
        private void AddToDownload(Manifest manifest)
        {
            try
            {
                // A manifest without packages is reported as an error and leaves the list and the
                // counters untouched.
                if (manifest.ManifestPackages.Count == 0)
                {
                    DownloadHelper.AsyncDownloaderError(Resources.IDS_ERR_NO_MANIFEST_PACKAGES);
                    return;
                }

                // Adds each package to the download list on the main thread.
                foreach (Package package in manifest.ManifestPackages)
                {
                    // Invoke runs each addition synchronously on the main thread, so DownloadList
                    // is changed there and FilesToDownload is up to date before the sizes below
                    // are computed. If no dispatcher is returned, the ?. skips the call and the
                    // package is not added.
                    EplanMainThreadDispatcher.GetMainThreadDispatcher()?.Invoke(() =>
                    {
                        DownloadState.DownloadList.Add(new DownloadPackage(package));
                        FilesToDownload += package.Items.Count;
                    });
                }
                // FilesToDownloadSize covers only queued packages and shrinks as bytes arrive;
                // DownloadSize is the display string for the whole list. Example: two queued
                // packages of 40 MB and 60 MB give 100 MB remaining.
                FilesToDownloadSize = DownloadState.DownloadList.GetFilesSize(
                    DownloadPackage.Status.InQueue, true);
                DownloadSize = DownloadHelper.GetBytesWithProperPrefix(
                    DownloadState.DownloadList.GetFilesSize(true));

                // The checksum setting is read again on each call, so a changed setting applies
                // from the next manifest added.
                VerifyChecksum = SettingsAdapter.GetBoolSetting(
                    "USER.QuariLio.EData.Security.VerifyChecksum", false);

                // Only one download loop runs at a time; if one is already active, the newly
                // appended packages are left in the list and no second loop is started.
                if (!_isDownloaderRunning)
                {
                    DownloadAsync();
                }
            }
            catch (Exception e)
            {
                DownloadHelper.AsyncDownloaderError(e.Message);
            }
        }


        /// <summary>
        /// Starts the download process asynchronously.
        /// </summary>
        private async void DownloadAsync()
        {
            try
            {
                // Whether optional items are fetched is read once per loop start; Download skips
                // optional items when this is false but still counts them as downloaded.
                DownloadState.DownloadList.DownloadOptional = SettingsAdapter.GetBoolSetting(
                    "USER.QuariLio.EData.ImportConfirm.AdditionalData", false);

                _lastProgressChanged = DateTime.Now;

                _isDownloaderRunning = true;

                // Starting a loop clears any pause and the import-ready flag, so a view cannot
                // offer import while new packages are downloading.
                DownloadState.Paused = false;
                ReadyToImport = false;

                Label = Resources.IDS_DOWNLOADER_START;
                while (true)
                {
                    // Waits between packages while paused; Monitor.Wait releases Locker and
                    // returns only after another thread pulses it, and the while re-checks Paused
                    // after each wake-up.
                    lock (DownloadState.Locker)
                    {
                        while (DownloadState.Paused)
                        {
                            Monitor.Wait(DownloadState.Locker);
                        }
                    }
                    // Packages are downloaded strictly in sequence, because each Download is
                    // awaited before the next one is fetched; a null result means nothing is left
                    // and ends the loop.
                    DownloadPackage oManifestItem = DownloadState.DownloadList.GetItemToDownload();
                    if (oManifestItem == null)
                        break;

                    await Task.Run(() => Download(oManifestItem));
                }
                _isDownloaderRunning = false;
            }
            catch (Exception e)
            {
                DownloadHelper.AsyncDownloaderError(e.Message);
            }
        }

        /// <summary>
        /// Performs the download of fetched file.
        /// </summary>
        /// <param name="itemToDownload">Object containing file to download.</param>
        private void Download(DownloadPackage itemToDownload)
        {
            // Goes through the package items in order and decides for each whether it is already
            // present, can be reused from the temp directory, or must be transferred. The first
            // failing item stops the package, rolls back its counted items and sets an error
            // status. A cancel during the loop returns at once without changing counters or the
            // package status.
            try
            {
                // Clearing Cancelled here means a cancel only stops the package that was running
                // when it was requested.
                DownloadState.Cancelled = false;

                // True unless the package was already InProgress before this call, as a package
                // restored from a stored state can be. When true, a valid temp file is reused
                // instead of downloaded; when false, every item not already present locally is
                // fetched again.
                bool bCheckFile = itemToDownload.DownloadStatus != DownloadPackage.Status.InProgress;
                itemToDownload.DownloadStatus = DownloadPackage.Status.InProgress;
                List<string> sDownloadedFiles = new List<string>();
                // Starts as InProgress and is only overwritten by the ref overload of IsFileProper
                // on failure, so the status set below carries the failure reason.
                DownloadPackage.Status errorStatus = itemToDownload.DownloadStatus;

                // An empty package only produces a warning; the loop then does nothing and the
                // package ends as Finished or Skipped depending on ItemDescriptions.
                if (itemToDownload.Package.Items.Count == 0)
                {
                    DownloadHelper.AsyncDownloaderWarning(
                        string.Format(
                            Resources.IDS_WARNING_EMPTY_PACKAGE,
                            itemToDownload.Package.Key));
                }

                foreach (PackageItem oPackageItem in itemToDownload.Package.Items)
                {
                    if (DownloadState.Cancelled)
                    {
                        return;
                    }
                    // Skipped optional items still increment DownloadedFiles, because
                    // FilesToDownload counted every item of the package; otherwise the done count
                    // could not reach the total.
                    if (!DownloadState.DownloadList.DownloadOptional && oPackageItem.Optional)
                    {
                        DownloadedFiles++;
                        continue;
                    }

                    Info = string.Format(Resources.IDS_DOWNLOADED_FILE_INFO,
                        itemToDownload.Package.Key, oPackageItem.Locator);

                    string tempFilePath = GetTempFilePath(oPackageItem);

                    Helper.CreateDirectoryForFilePath(tempFilePath);

                    // Checks whether the item is already in the appropriate folder.
                    oPackageItem.ClientFileInfo.Refresh();

                    // An item whose local file already matches (LocalFileExistEqual) is not
                    // downloaded; it is counted and listed in sDownloadedFiles like a reused temp
                    // file.
                    if (oPackageItem.getFileState() != PackageItem.FileState.LocalFileExistEqual)
                    {
                        if (bCheckFile)
                        {
                            // A temp file that exists and, when checking is on, matches its
                            // checksum is reused without a transfer.
                            if (!IsFileProper(tempFilePath, oPackageItem))
                            {
                                // Missing link: the package gets ErrorInvalidDownloadLink and is
                                // abandoned. Subtracting the item's index undoes the increments
                                // made for the earlier items of this package, since each earlier
                                // item added exactly one; the whole package is then added to
                                // ErrorFiles after the loop. Example: failure at index 2 of a
                                // 5-item package takes DownloadedFiles back by 2 and adds 5 to
                                // ErrorFiles.
                                if (string.IsNullOrEmpty(oPackageItem.DownloadLink))
                                {
                                    itemToDownload.DownloadStatus =
                                        DownloadPackage.Status.ErrorInvalidDownloadLink;
                                    OnDownloadPackageError(itemToDownload, oPackageItem.Locator);
                                    DownloadedFiles -= itemToDownload.Package.Items.IndexOf(oPackageItem);
                                    break;
                                }

                                // DownloadItem blocks until the transfer finishes or is cancelled;
                                // a cancel during it makes this method return without touching
                                // counters or the package status.
                                DownloadItem(oPackageItem, tempFilePath); // Server client file

                                if (DownloadState.Cancelled)
                                {
                                    return;
                                }

                                // Checks integrity of client file.
                                if (!IsFileProper(tempFilePath, oPackageItem, ref errorStatus))
                                {
                                    // The failure reason from IsFileProper, missing file or bad
                                    // checksum, becomes the package status, and the same
                                    // index-based rollback as for a missing link is applied.
                                    itemToDownload.DownloadStatus = errorStatus;
                                    OnDownloadPackageError(itemToDownload, oPackageItem.Locator);
                                    DownloadedFiles -= itemToDownload.Package.Items.IndexOf(oPackageItem);
                                    break;
                                }
                                DownloadedFiles++;
                            }
                            else // Temp file integrity verify
                            {
                                // Reused temp files are listed in sDownloadedFiles, which decides
                                // between Finished and Skipped after the loop.
                                sDownloadedFiles.Add(oPackageItem.Locator);
                                DownloadedFiles++;
                            }
                        }
                        else
                        {
                            // Package that was already InProgress: the item is fetched again
                            // without checking the temp file, with the same error handling as the
                            // branch above.
                            if (string.IsNullOrEmpty(oPackageItem.DownloadLink))
                            {
                                itemToDownload.DownloadStatus =
                                    DownloadPackage.Status.ErrorInvalidDownloadLink;
                                OnDownloadPackageError(itemToDownload, oPackageItem.Locator);
                                DownloadedFiles -= itemToDownload.Package.Items.IndexOf(oPackageItem);
                                break;
                            }

                            DownloadItem(oPackageItem, tempFilePath); // Server client file

                            if (DownloadState.Cancelled)
                            {
                                return;
                            }
                            if (!IsFileProper(tempFilePath, oPackageItem, ref errorStatus))
                            {
                                itemToDownload.DownloadStatus = errorStatus;
                                OnDownloadPackageError(itemToDownload, oPackageItem.Locator);
                                DownloadedFiles -= itemToDownload.Package.Items.IndexOf(oPackageItem);
                                break;
                            }
                            DownloadedFiles++;
                        }
                    }
                    else
                    {
                        DownloadedFiles++;
                        sDownloadedFiles.Add(oPackageItem.Locator);
                    }

                    // Updates downloaded item of package.
                    oPackageItem.DownloadedFilePath = tempFilePath;

                    // Recording the locator makes OnDownloadPackageError leave this item alone if
                    // a later item of the same package fails.
                    ProcessedPackageItems.Add(oPackageItem.Locator);
                }
                // The status is still InProgress only when no item failed. It becomes Finished
                // when the number of items that needed no transfer equals
                // Package.ItemDescriptions.Count, otherwise Skipped. An error status instead adds
                // every item of the package to ErrorFiles, matching the rollback of
                // DownloadedFiles done at the break.
                if (itemToDownload.DownloadStatus == DownloadPackage.Status.InProgress)
                {
                    itemToDownload.DownloadStatus = sDownloadedFiles.Count ==
                        itemToDownload.Package.ItemDescriptions.Count
                        ? DownloadPackage.Status.Finished : DownloadPackage.Status.Skipped;
                }
                else
                {
                    ErrorFiles += itemToDownload.Package.Items.Count;
                }

                sDownloadedFiles.Clear();

                // Recomputes percentage and file count, and may mark the run as finished and ready
                // to import.
                UpdateLabels();
            }
            catch (Exception e)
            {
                DownloadHelper.AsyncDownloaderError(e.Message);
            }
        }

        /// <summary>
        /// Writes off the remaining items of a failed package so that size-based progress can still
        /// reach its end. An item is left alone if it is the failing locator, was already
        /// processed, or appears in any other package of the list, since those bytes may still be
        /// downloaded there. Each written-off item's size moves from FilesToDownloadSize to
        /// CorruptedFilesSize, which UpdateLabels adds to the done bytes. Example: an unprocessed 2
        /// MB item lowers the remaining size by 2 MB and raises the corrupted size by 2 MB.
        /// </summary>
        private void OnDownloadPackageError(DownloadPackage oDownloadPackage, string locator)
        {
            IEnumerable<PackageItem> corruptedPackageItems =
                oDownloadPackage.Package.Items.Where(
                    item => item.Locator != locator && !ProcessedPackageItems.Contains(item.Locator));
            foreach (PackageItem corruptedPackageItem in corruptedPackageItems)
            {
                bool containedElsewhere = false;
                foreach (DownloadPackage oDp in DownloadState.DownloadList.Where(
                    item => !ReferenceEquals(item, oDownloadPackage)))
                {
                    // The negated All is true when the other package holds at least one item with
                    // this locator.
                    if (!oDp.Package.Items.All(item => item.Locator != corruptedPackageItem.Locator))
                    {
                        containedElsewhere = true;
                        break;
                    }
                }

                if (containedElsewhere)
                {
                    continue;
                }

                ProcessedPackageItems.Add(corruptedPackageItem.Locator);

                // Convert.ToInt32 throws OverflowException for a size outside the Int32 range; the
                // exception reaches the catch in Download, which reports it.
                FilesToDownloadSize -= Convert.ToInt32(corruptedPackageItem.Filesize);

                CorruptedFilesSize += Convert.ToInt32(corruptedPackageItem.Filesize);
            }
        }

        /// <summary>
        /// Downloads one package item to the path specified as parameter.
        /// </summary>
        /// <param name="packageItem">Package item to be downloaded.</param>
        /// <param name="tempFilePath">Path to save file to.</param>
        private void DownloadItem(PackageItem packageItem, string tempFilePath)
        {
            try
            {
                // A cancelled state stops before any transfer is started.
                if (DownloadState.Cancelled)
                {
                    return;
                }

                // DownloadFile only starts the asynchronous transfer; the lock and Monitor.Wait
                // below block this worker thread until Completed pulses the WebClient monitor,
                // which happens on success, error and cancel alike.
                DownloadFile(packageItem.DownloadLink, tempFilePath);

                lock (WebClient)
                {
                    while (WebClient.IsBusy)
                    {
                        Monitor.Wait(WebClient);
                    }
                }

                // If the transfer ended because PauseDownload cancelled it, Paused is already true
                // and this loop waits on Locker until that monitor is pulsed. After waking, a
                // cancel ends the item; otherwise the whole file is requested again from the start
                // and awaited the same way, and the loop repeats if another pause interrupted it.
                lock (DownloadState.Locker)
                {
                    while (DownloadState.Paused)
                    {
                        Label = Resources.IDS_DOWNLOAD_PAUSED;
                        Monitor.Wait(DownloadState.Locker);
                        if (DownloadState.Cancelled)
                        {
                            return;
                        }
                        Label = Resources.IDS_DOWNLOADER_START;
                        DownloadFile(packageItem.DownloadLink, tempFilePath);
                        lock (WebClient)
                        {
                            while (WebClient.IsBusy)
                            {
                                Monitor.Wait(WebClient);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DownloadHelper.AsyncDownloaderError(e.Message);
            }
        }

        /// <summary>
        /// Downloads file from specified URL address.
        /// </summary>
        /// <param name="urlAddress">URL address to download file from.</param>
        /// <param name="location">Location on disk to save downloaded file to.</param>
        private void DownloadFile(string urlAddress, string location)
        {
            try
            {
                // Each transfer gets a new WebClient stored in the property, so Completed,
                // DownloadItem and CancelDownload all act on the current one.
                using (WebClient = new WebClient())
                {
                    WebClient.DownloadFileCompleted += Completed;
                    WebClient.DownloadProgressChanged += ProgressChanged;
                    _sw.Reset();
                    _sw.Start();
                    // Resetting the previous byte count under the shared lock keeps
                    // ProgressChanged from subtracting the last file's total from the first event
                    // of the new file.
                    lock (Object)
                    {
                        _previouslyRecievedBytes = 0;
                    }

                    // Blocks until a network is available before the transfer is started.
                    CheckInternetConnection();
                    WebClient.DownloadFileAsync(new Uri(urlAddress), location);
                }
            }
            catch (Exception e)
            {
                DownloadHelper.AsyncDownloaderError(e.Message);
            }
        }

        /// <summary>
        /// Event fired on each progress change of downloader.
        /// </summary>
        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // Every event refreshes the stall timestamp read by the connection timer.
                _lastProgressChanged = DateTime.Now;

                if (_lastSpeedUpdate == DateTime.MinValue)
                {
                    _lastSpeedUpdate = DateTime.Now;
                }

                lock (Object)
                {
                    // BytesRecieved collects the bytes received since the last display update;
                    // only the increase since the previous event is added. When the file
                    // completes, the previous count goes back to 0 for the next file, and for
                    // files under 10000 bytes half of the final size is taken off again. Example:
                    // a 6000-byte file adds 6000 in total, then 3000 is subtracted.
                    BytesRecieved += e.BytesReceived - _previouslyRecievedBytes;

                    _previouslyRecievedBytes = e.BytesReceived;

                    if (e.BytesReceived == e.TotalBytesToReceive)
                    {
                        if (e.BytesReceived < 10000)
                        {
                            BytesRecieved -= _previouslyRecievedBytes / 2;
                        }
                        _previouslyRecievedBytes = 0;
                    }

                    DateTime now = DateTime.Now;
                    TimeSpan timeSpan = now - _lastSpeedUpdate;

                    // Updates interface every second.
                    if (BytesRecieved > 0 && timeSpan > TimeSpan.FromSeconds(1))
                    {
                        long downloadedBytes = BytesRecieved;
                        BytesRecieved = 0;

                        double downloadSpeed = downloadedBytes / timeSpan.TotalSeconds;
                        DownloadSpeeds.Add(downloadSpeed);

                        double averageDownloadSpeed = DownloadSpeeds
                            .Skip(Math.Max(0, DownloadSpeeds.Count - 10)).Average();

                        double timeLeftInDouble = FilesToDownloadSize / averageDownloadSpeed;

                        DownloadTimes.Add(timeLeftInDouble);

                        FilesToDownloadSize -= downloadedBytes;
                        DownloadedFilesSize += downloadedBytes;

                        Speed = DownloadHelper.GetBytesWithProperPrefix((long)averageDownloadSpeed) + "/s";

                        // The shown time left averages the last 5 estimates; the hh:mm:ss format
                        // shows only the hours part of the TimeSpan, so whole days are dropped.
                        double averageDownloadTime = DownloadTimes
                            .Skip(Math.Max(0, DownloadTimes.Count - 5)).Average();
                        TimeSpan time = TimeSpan.FromSeconds(averageDownloadTime);

                        TimeLeft = time.ToString(@"hh\:mm\:ss");
                        _lastSpeedUpdate = now;
                        // The detailed status text appears only once 3 estimates exist; before
                        // that the start label is shown.
                        Label = DownloadTimes.Count >= 3
                            ? string.Format(Resources.IDS_DOWNLOAD_STATUS, TimeLeft,
                                DownloadHelper.GetBytesWithProperPrefix(
                                    DownloadedFilesSize), DownloadSize, Speed)
                            : Resources.IDS_DOWNLOADER_START;

                        UpdateLabels();
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors here are only traced, and the transfer continues.
                DownloadHelper.AsyncDownloaderTrace(exception.Message);
            }
        }

        /// <summary>
        /// Event fired on completion of downloader.
        /// </summary>
        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            // Monitor.Pulse must be called while holding the monitor, hence the lock; the waiting
            // thread in DownloadItem released it inside Monitor.Wait, so it is free here.
            lock (WebClient)
            {
                Monitor.Pulse(WebClient);
            }
        }

        /// <summary>
        /// Fires the PropertyChanged event in this class to update interface labels.
        /// </summary>
        private void UpdateLabels()
        {
            // Written-off bytes count as done so the bar can reach its end after errors. Example:
            // 30 MB downloaded plus 10 MB written off out of 200 MB gives 20. With an empty list
            // the divisor is zero and the double division yields NaN for 0/0.
            Percentgate = (double)(DownloadedFilesSize + CorruptedFilesSize) /
                DownloadState.DownloadList.GetFilesSize(true) * 100.0;
            FilesLeft = DownloadedFiles + "/" + FilesToDownload;

            // Every file is done: import is offered and the speed history is cleared for the next
            // run.
            if (DownloadedFiles == FilesToDownload)
            {
                Label = Resources.IDS_DOWNLOAD_FINISHED;
                Percentgate = 100;
                ClearLabels();
                ReadyToImport = true;

                DownloadSpeeds.Clear();
                DownloadTimes.Clear();
            }
            else if (DownloadedFiles + ErrorFiles == FilesToDownload)
            {
                // Every file is either done or counted as an error, so the run ends; import is
                // offered only if at least one file is not an error. Example: 10 files with 7 done
                // and 3 errors give the with-errors label and ReadyToImport; 0 done and 10 errors
                // give the only-errors label.
                Label = Resources.IDS_DOWNLOAD_FINISHED_WITH_ERRORS;
                Percentgate = 100;
                ClearLabels();

                if (ErrorFiles != FilesToDownload)
                {
                    ReadyToImport = true;
                }
                else
                {
                    Label = Resources.IDS_DOWNLOAD_FINISHED_ONLY_ERRORS;
                }

                DownloadSpeeds.Clear();
                DownloadTimes.Clear();
            }

            else if (DownloadState.Paused == true)
            {
                Label = Resources.IDS_DOWNLOAD_PAUSED;
            }
        }

        /// <summary>
        /// Clears the speed and time left.
        /// </summary>
        private void ClearLabels()
        {
            // Resets speed, time left and current file info; TimeSpan.Zero.ToString() gives
            // 00:00:00.
            Speed = "0 kB/s";

            TimeSpan time = TimeSpan.Zero;
            TimeLeft = time.ToString();
            Info = string.Empty;
        }

        /// <summary>
        /// Checks that the file exists and, if set by the settings (_verifyChecksum),
        /// verifies its checksum.
        /// </summary>
        private bool IsFileProper(string path, PackageItem oPackageItem)
        {
            // True when the file exists and either checksum checking is off or the checksum
            // matches; a missing file and a checksum mismatch both give false without telling
            // which.
            FileInfo fileInfo = new FileInfo(path);
            // first if is true if file is downloaded without error
            if (fileInfo.Exists)
            {
                if (_verifyChecksum)
                {
                    if (ChecksumHelper.getSingleton().verifyChecksum(fileInfo, oPackageItem.Checksum))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks that the file exists and, if set by the settings (_verifyChecksum),
        /// verifies its checksum; sets the error status on failure.
        /// </summary>
        private bool IsFileProper(string path, PackageItem oPackageItem, ref DownloadPackage.Status errorStatus)
        {
            // Same test as the two-argument overload, but reports the reason through errorStatus:
            // ErrorFileNotExist or ErrorInvalidChecksum. On success errorStatus keeps the value
            // passed in.
            FileInfo fileInfo = new FileInfo(path);
            if (fileInfo.Exists)
            {
                if (_verifyChecksum)
                {
                    if (ChecksumHelper.getSingleton().verifyChecksum(fileInfo, oPackageItem.Checksum))
                    {
                        return true;
                    }
                    else
                    {
                        errorStatus = DownloadPackage.Status.ErrorInvalidChecksum;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                errorStatus = DownloadPackage.Status.ErrorFileNotExist;
            }

            return false;
        }

        /// <summary>
        /// Resets the downloader state.
        /// </summary>
        public void CleanUp()
        {
            // Resets counters, labels, histories and the download list so a new manifest starts
            // from zero. The timestamps go back to DateTime.MinValue, which makes ProgressChanged
            // start a fresh speed interval at its first event.
            FilesToDownload = 0;
            DownloadedFiles = 0;
            ErrorFiles = 0;
            DownloadState.DownloadList.Clear();

            Label = string.Empty;
            FilesLeft = string.Empty;
            DownloadSize = string.Empty;

            Percentgate = 0;

            ClearLabels();

            ReadyToImport = false;
            DownloadedFilesSize = 0;
            DownloadState.Paused = false;
            DownloadTimes.Clear();
            DownloadSpeeds.Clear();

            BytesRecieved = 0;
            CorruptedFilesSize = 0;
            ProcessedPackageItems.Clear();

            _lastSpeedUpdate = DateTime.MinValue;
            _lastProgressChanged = DateTime.MinValue;
        }

        /// <summary>
        /// Cancels the download on current file.
        /// </summary>
        public void CancelDownload()
        {
            // Cancelling still raises DownloadFileCompleted, so Completed wakes DownloadItem;
            // without a client yet, the call does nothing.
            WebClient?.CancelAsync();
        }

        /// <summary>
        /// Pauses the download.
        /// </summary>
        public void PauseDownload()
        {
            // Paused is set before the transfer is cancelled, so when DownloadItem wakes it
            // already sees the pause and waits instead of checking the partial file.
            DownloadState.Paused = true;
            CancelDownload();
        }

        /// <summary>
        /// Resumes the download.
        /// </summary>
        public void ResumeDownload()
        {
            // Only clears Paused; threads in Monitor.Wait on DownloadState.Locker continue only
            // after that monitor is pulsed.
            if (DownloadState.Paused)
            {
                DownloadState.Paused = false;
            }
        }

        /// <summary>
        /// Starts the download from restored downloader state.
        /// </summary>
        /// <param name="downloadState">Restored downloader state.</param>
        public async void StartRestoredDownload(DownloadStateModel downloadState)
        {
            try
            {
                // The whole state is replaced, so the list, pause flag and download directory come
                // from the restored model. CheckFilesOnRestore then corrects package statuses
                // against the disk before the counts are taken.
                DownloadState = downloadState;
                VerifyChecksum = SettingsAdapter.GetBoolSetting(
                    "USER.QuariLio.EData.Security.VerifyChecksum", false);

                CheckFilesOnRestore();

                DownloadedFiles = downloadState.DownloadList.GetNumberOfFiles(true);
                FilesToDownload = downloadState.DownloadList.GetNumberOfFiles(false);
                FilesLeft = DownloadedFiles + "/" + FilesToDownload;
                DownloadSize = DownloadHelper.GetBytesWithProperPrefix(
                    downloadState.DownloadList.GetFilesSize(true));

                // A restored state with every file already done goes straight to the finished
                // state without starting a loop; FilesToDownload > 0 keeps an empty state from
                // counting as finished.
                if (FilesToDownload > 0 && DownloadedFiles == FilesToDownload)
                {
                    Label = Resources.IDS_DOWNLOAD_FINISHED;
                    Percentgate = 100;
                    ClearLabels();
                    ReadyToImport = true;
                    return;
                }

                // The remaining bytes include packages interrupted while InProgress, since
                // Download fetches their items again.
                DownloadedFilesSize = DownloadState.DownloadList.GetFilesSize(
                        DownloadPackage.Status.Finished, true);
                FilesToDownloadSize = downloadState.DownloadList.GetFilesSize(
                    DownloadPackage.Status.InQueue, true) + downloadState.DownloadList.GetFilesSize(
                    DownloadPackage.Status.InProgress, true);

                // DownloadAsync is async void, so this await only covers its start up to its first
                // await, not the whole download.
                await Task.Run(() => DownloadAsync());
            }
            catch (Exception e)
            {
                DownloadHelper.AsyncDownloaderError(e.Message);
            }
        }

        /// <summary>
        /// Performs integrity check when restoring an interrupted download
        /// </summary>
        private void CheckFilesOnRestore()
        {
            // Only packages that are neither InProgress nor InQueue are checked: if any item is
            // neither present and matching locally nor a valid temp file, the package goes back to
            // InQueue. Every remaining package that is not Skipped is marked Finished, error
            // statuses included.
            foreach (DownloadPackage downloadPackage in DownloadState.DownloadList.Where(
                item => item.DownloadStatus != DownloadPackage.Status.InProgress &&
                        item.DownloadStatus != DownloadPackage.Status.InQueue))
            {
                foreach (PackageItem packageFile in downloadPackage.Package.Items)
                {
                    string sTempFilePath = GetTempFilePath(packageFile);

                    if (packageFile.getFileState() !=
                        PackageItem.FileState.LocalFileExistEqual &&
                        !IsFileProper(sTempFilePath, packageFile))
                    {
                        downloadPackage.DownloadStatus = DownloadPackage.Status.InQueue;
                        break;
                    }
                }

                if (downloadPackage.DownloadStatus != DownloadPackage.Status.Skipped
                    && downloadPackage.DownloadStatus != DownloadPackage.Status.InQueue)
                {
                    downloadPackage.DownloadStatus = DownloadPackage.Status.Finished;
                }
            }
        }

        /// <summary>
        /// Returns the path to the downloaded file in current session.
        /// </summary>
        /// <param name="oPackageItem">Item to get path for.</param>
        /// <returns>Returns temp path of downloaded file in current session.</returns>
        private string GetTempFilePath(PackageItem oPackageItem)
        {
            // The temp path mirrors the item's target path under the session's download directory,
            // so the same item always maps to the same file, which lets Download reuse it after a
            // restore.
            return Path.Combine(DownloadState.DownloadDirectoryPath, oPackageItem.getTargetFilePath(false));
        }

        /// <summary>
        /// Gets download speed.
        /// </summary>
        public string Speed
        {
            get => _speed;
            private set
            {
                _speed = value;
                NotifyPropertyChanged("Speed");
            }
        }

        /// <summary>
        /// Gets the file that has been currently downloaded.
        /// </summary>
        public string Info
        {
            get => _info;
            private set
            {
                _info = value;
                NotifyPropertyChanged("Info");
            }
        }

        /// <summary>
        /// Gets the percentage of files downloaded.
        /// </summary>
        public double Percentgate
        {
            get => _percentage;
            private set
            {
                _percentage = value;
                NotifyPropertyChanged("Percentgate");
            }
        }

        /// <summary>
        /// Gets the current label text.
        /// </summary>
        public string Label
        {
            get => _label;
            set
            {
                _label = value;
                NotifyPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Gets the time left.
        /// </summary>
        public string TimeLeft
        {
            get => _timeLeft;
            private set
            {
                _timeLeft = value;
                NotifyPropertyChanged("TimeLeft");
            }
        }

        /// <summary>
        /// Gets the downloaded/total files count.
        /// </summary>
        public string FilesLeft
        {
            get => _filesLeft;
            private set
            {
                _filesLeft = value;
                NotifyPropertyChanged("FilesLeft");
            }
        }

        /// <summary>
        /// Gets the total download size.
        /// </summary>
        public string DownloadSize
        {
            get => _downloadSize;
            private set
            {
                _downloadSize = value;
                NotifyPropertyChanged("DownloadSize");
            }
        }

        /// <summary>
        /// Gets the number of file to download from the given manifest file.
        /// </summary>
        public int FilesToDownload
        {
            get => _filesToDownload;
            private set
            {
                _filesToDownload = value;
                NotifyPropertyChanged("FilesToDownload");
            }
        }

        /// <summary>
        /// Gets the number of files that has been downloaded.
        /// </summary>
        public int DownloadedFiles
        {
            get => _downloadedFiles;
            private set
            {
                _downloadedFiles = value;
                NotifyPropertyChanged("DownloadedFiles");
            }
        }

        /// <summary>
        /// Gets the number of files that has corrupted while downloading process. (ex. integrity
        /// check)
        /// </summary>
        public int ErrorFiles
        {
            get => _errorFiles;
            private set
            {
                _errorFiles = value;
                NotifyPropertyChanged("ErrorFiles");
            }
        }

        /// <summary>
        /// Gets the size of files currently in download queue. 
        /// </summary>
        private long FilesToDownloadSize
        {
            // Bytes still expected: lowered by ProgressChanged at each speed update and by
            // OnDownloadPackageError, and used as the numerator of the time-left estimate.
            get => _filesToDownloadSize;
            set
            {
                _filesToDownloadSize = value;
                NotifyPropertyChanged("FilesToDownloadSize");
            }
        }

        /// <summary>
        /// Current web client instance.
        /// </summary>
        private WebClient WebClient
        {
            // Also the monitor object for the wait in DownloadItem and the pulse in Completed.
            get => _webClient;
            set
            {
                _webClient = value;
                NotifyPropertyChanged("WebClient");
            }
        }

        /// <summary>
        /// Indicates whether the download is finished and ready for the import process.
        /// </summary>
        public bool ReadyToImport
        {
            get => _readyToImport;
            private set
            {
                _readyToImport = value;
                NotifyPropertyChanged("ReadyToImport");
            }
        }

        /// <summary>
        /// Contains the size of data downloaded so far.
        /// </summary>
        public long DownloadedFilesSize
        {
            get => _downloadedFilesSize;
            private set
            {
                _downloadedFilesSize = value;
                NotifyPropertyChanged("DownloadedFilesSize");
            }
        }

        /// <summary>
        /// Gets the list of times of progression of downloader.
        /// </summary>
        private List<double> DownloadTimes
        {
            get => _downloadTimes;
            set
            {
                _downloadTimes = value;
                NotifyPropertyChanged("DownloadTimes");
            }
        }

        /// <summary>
        /// Gets the list of speeds of progression of downloader.
        /// </summary>
        private List<double> DownloadSpeeds
        {
            get => _downloadSpeeds;
            set
            {
                _downloadSpeeds = value;
                NotifyPropertyChanged("DownloadSpeeds");
            }
        }

        /// <summary>
        /// Number of bytes downloaded so far until update of speed and time.
        /// </summary>
        private long BytesRecieved
        {
            // Set back to 0 each time a speed sample is taken.
            get => _bytesRecieved;
            set
            {
                _bytesRecieved = value;
                NotifyPropertyChanged("BytesRecieved");
            }
        }

        /// <summary>
        /// List of downloaded package items.
        /// </summary>
        private List<string> ProcessedPackageItems
        {
            get => _processedPackageItems;
            set
            {
                _processedPackageItems = value;
                NotifyPropertyChanged("ProcessedPackageItems");
            }
        }

        /// <summary>
        /// Option to verify file checksums during downloading process.
        /// </summary>
        private bool VerifyChecksum
        {
            get => _verifyChecksum;
            set
            {
                _verifyChecksum = value;
                NotifyPropertyChanged("VerifyChecksum");
            }
        }

        /// <summary>
        /// Total size of downloaded files which have corrupted
        /// </summary>
        private long CorruptedFilesSize
        {
            // Added to DownloadedFilesSize when UpdateLabels computes the percentage.
            get => _corruptedFilesSize;
            set
            {
                _corruptedFilesSize = value;
                NotifyPropertyChanged("CorruptedFilesSize");
            }
        }
    }
}
