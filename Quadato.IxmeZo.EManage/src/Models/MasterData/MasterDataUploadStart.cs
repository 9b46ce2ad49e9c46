/*
 * Models for master data transfer progress. MasterDataSyncProgress tracks one run: it counts
 * synced files against the diff total, raises events on each change, and owns the
 * CancellationTokenSource that pausing and cancelling trip. Workers take the current token from
 * GetCancellationToken and record finished diffs in SyncedDiffs, so GetUnsyncedDiff can give what
 * remains after a pause. ToJson sends only the id, counts and pause flag. The post DTO and
 * MasterDataUploadStart are small JSON payloads about a run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Quadato.IxmeZo.EManage.Models.MasterData
{
    /// <summary>
    /// Body for posting a progress record; ProgressValue is nullable, so it can be sent without a
    /// value.
    /// </summary>
    public class MasterDataPostProgressDto
    {
        [JsonProperty(PropertyName = "progressId")]
        public string ProgressId { get; set; }

        [JsonProperty(PropertyName = "masterDataId")]
        public string MasterDataId { get; set; }

        [JsonProperty(PropertyName = "masterDataName")]
        public string MasterDataName { get; set; }

        [JsonProperty(PropertyName = "progressValue")]
        public decimal? ProgressValue { get; set; }
    }

    /// <summary>
    /// Holds the progress and control state of one sync or upload run.
    /// </summary>
    public class MasterDataSyncProgress
    {
        private bool isCanceled;
        private bool isPaused;
        private double syncedFiles;
        private long totalFiles;
        private System.Threading.CancellationTokenSource cancellationTokenSource;

        public event System.Action<MasterDataSyncProgress> OnProgressChanged;
        public event System.Action<MasterDataSyncProgress> OnProgressCanceled;
        public event System.Action<MasterDataSyncProgress> OnProgressFinished;
        public event System.Action<MasterDataSyncProgress> OnProgressPaused;
        public event System.Action<MasterDataSyncProgress> OnProgressResume;

        public MasterDataSyncProgress(string masterDataId, string masterDataName, System.Collections.Generic.List<MasterDataDiff> masterDataDiffList)
        {
            MasterDataId = masterDataId;
            MasterDataName = masterDataName;
            // TotalFiles is set before SyncedFiles: with the reverse order both fields would still
            // be 0 and the run would be marked finished at once. With an empty list, 0 equals 0
            // anyway, so IsFinished becomes true here before any handler can subscribe.
            TotalFiles = masterDataDiffList.Count;
            SyncedFiles = 0;
            MasterDataDiffList = masterDataDiffList;
            SyncedDiffs = new System.Collections.Generic.List<MasterDataDiff>();
            cancellationTokenSource = new System.Threading.CancellationTokenSource();
        }

        [JsonProperty(PropertyName = "masterDataId")]
        public string MasterDataId { get; private set; }

        [JsonIgnore]
        public string MasterDataName { get; private set; }

        [JsonProperty(PropertyName = "syncedFiles")]
        public double SyncedFiles
        {
            get { return syncedFiles; }
            // Each set raises OnProgressChanged; OnProgressFinished fires once, when the count
            // first equals TotalFiles. Example: with TotalFiles 3, setting 1, 2, 3 gives three
            // change events and one finish.
            set
            {
                syncedFiles = value;
                OnProgressChanged?.Invoke(this);
                
                // Compares a double with a long, so only a value exactly equal to the total
                // finishes the run; passing over the total does not.
                if (syncedFiles == totalFiles && !IsFinished)
                {
                    IsFinished = true;
                    OnProgressFinished?.Invoke(this);
                }
            }
        }

        [JsonProperty(PropertyName = "totalFiles")]
        public long TotalFiles
        {
            get { return totalFiles; }
            // Changing the total raises only OnProgressChanged; it does not check for completion.
            set
            {
                totalFiles = value;
                OnProgressChanged?.Invoke(this);
            }
        }

        [JsonProperty(PropertyName = "isPaused")]
        public bool IsPaused
        {
            get { return isPaused; }
            set
            {
                isPaused = value;
                
                // Pausing cancels the current token, so work using it stops. Resuming swaps in a
                // new source and does not restore the old token, so workers must call
                // GetCancellationToken again after a resume.
                if (isPaused == true)
                {
                    cancellationTokenSource.Cancel();
                    OnProgressPaused?.Invoke(this);
                }
                else
                {
                    // Runs whenever false is assigned, even without an earlier pause, so it always
                    // replaces the source and raises OnProgressResume.
                    cancellationTokenSource = new System.Threading.CancellationTokenSource();
                    OnProgressResume?.Invoke(this);
                }
            }
        }

        [JsonIgnore]
        public bool IsCanceled
        {
            get { return isCanceled; }
            set
            {
                isCanceled = value;
                // Cancels the current source; setting false afterwards creates no new source, so
                // the run stays cancelled.
                if (isCanceled == true)
                {
                    cancellationTokenSource.Cancel();
                    OnProgressCanceled?.Invoke(this);
                }
            }
        }

        [JsonIgnore]
        public bool IsFinished { get; set; } = false;

        [JsonIgnore]
        public System.Collections.Generic.List<MasterDataDiff> MasterDataDiffList { get; private set; }

        [JsonIgnore]
        public System.Collections.Generic.List<MasterDataDiff> SyncedDiffs { get; set; }

        /// <summary>
        /// Returns the token of whichever source is current, which changes on every resume.
        /// </summary>
        public System.Threading.CancellationToken GetCancellationToken()
        {
            return cancellationTokenSource.Token;
        }

        /// <summary>
        /// Keeps MasterDataDiffList order and uses List.Contains, which compares by reference
        /// because MasterDataDiff does not override Equals. Only the same instances added to
        /// SyncedDiffs are skipped.
        /// </summary>
        public List<MasterDataDiff> GetUnsyncedDiff()
        {
            return this.MasterDataDiffList
                .Where(diff => !this.SyncedDiffs.Contains(diff))
                .ToList();
        }

        /// <summary>
        /// Serializes masterDataId, syncedFiles, totalFiles and isPaused; members marked JsonIgnore
        /// and the events are left out.
        /// </summary>
        public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// Immutable payload naming the entity whose upload is starting.
    /// </summary>
    public class MasterDataUploadStart
    {
        public MasterDataUploadStart(string masterDataId, string masterDataName)
        {
            MasterDataId = masterDataId;
            MasterDataName = masterDataName;
        }

        [JsonProperty(PropertyName = "masterDataId")]
        public string MasterDataId { get; }

        [JsonProperty(PropertyName = "masterDataName")]
        public string MasterDataName { get; }

        public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
