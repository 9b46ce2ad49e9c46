/*
 * Models one file upload as a small state machine that can own child uploads, which are queued
 * only after it succeeds. Process runs one attempt: a subclass's ExecuteUpload sends the file and
 * passes the response to CheckResponseMessage, which picks Succeed, Fail or RetryIfFailed. Retries
 * and child uploads go back through the static UploadQueue. A failure skips the children and calls
 * BreakUpload on the shared HttpUploader. Callers await WaitForCompletion, which is released once
 * Status enters Succeeded, Failed or Skipped.
 */
namespace Quadato.IxmeZo.StoreShareView.Upload.UploadItems
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    public abstract class UploadItem
    {
        /// <summary>
        /// Children are enqueued only by Succeed and are skipped when this item fails or is
        /// skipped.
        /// </summary>
        private readonly List<UploadItem> children = new List<UploadItem>();

        /// <summary>
        /// The Status setter signals this when a completed status is assigned, and
        /// WaitForCompletion awaits it.
        /// </summary>
        private readonly AsyncManualResetEvent semaphore = new AsyncManualResetEvent();

        private UploadStatus status;

        /// <summary>
        /// Set when Skip is called during a running attempt; it blocks further retries instead of
        /// changing the status mid-upload.
        /// </summary>
        private bool shouldSkip;

        protected HttpUploader httpUploader;

        protected UploadItem(string fileName, HttpUploader httpUploader, string objectType, object reference = null)
        {
            this.FileName = fileName;
            this.httpUploader = httpUploader;
            this.ObjectType = objectType;
            this.Reference = reference;
        }

        public string FileName { get; }

        public IEnumerable<UploadItem> Children => this.children;

        /// <summary>
        /// The first six characters of Path.GetRandomFileName, chosen once per instance.
        /// </summary>
        public string Id { get; } = Path.GetRandomFileName().Substring(0, 6);

        public object Reference { get; }

        public UploadStatus Status
        {
            get => this.status;
            // Assigning any completed status releases waiters; other statuses leave the event as
            // it is.
            set
            {
                this.status = value;
                if (this.IsCompleted)
                {
                    this.semaphore.Set();
                }
            }
        }

        public bool IsCompleted => this.Status == UploadStatus.Succeeded || this.Status == UploadStatus.Failed
                                   || this.Status == UploadStatus.Skipped;

        /// <summary>
        /// Incremented by Process before each attempt; RetryIfFailed compares it against its
        /// limits.
        /// </summary>
        private int Attempts { get; set; }

        protected string ObjectType { get; }

        public string ProjectId => this.httpUploader.ProjectId;

        public void AddChild(UploadItem uploadInfo)
        {
            this.children.Add(uploadInfo);
        }

        public void Skip()
        {
            // An item that is already running is not switched to Skipped; the flag stops its next
            // retry and lets WaitForCompletion report it as done.
            if (this.Status != UploadStatus.Running)
            {
                this.Status = UploadStatus.Skipped;
                // Skipping recurses, so descendants that are not running are skipped as well.
                foreach (var uploadItem in this.Children)
                {
                    uploadItem.Skip();
                }
            }
            else
            {
                this.shouldSkip = true;
            }
        }

        public void Process()
        {
            // Skipped items and cancelled uploads return without counting an attempt or changing
            // status.
            if (this.Status == UploadStatus.Skipped || this.httpUploader.Canceled)
            {
                return;
            }

            this.Attempts++;
            this.Status = UploadStatus.Running;
            try
            {
                // A file that no longer exists is treated as already uploaded, and because Succeed
                // is bypassed, its children are not queued.
                if (File.Exists(this.FileName))
                {
                    this.ExecuteUpload();
                }
                else
                {
                    this.Status = UploadStatus.Succeeded;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the attempt, including one thrown while handling the
                // response, goes into the retry logic through OnUnexpectedError.
                this.OnUnexpectedError(ex);
            }

            // Runs after every attempt that got past the early return, whatever its outcome.
            this.httpUploader.TryWriteLogFile(null);
        }

        protected abstract void ExecuteUpload();

        protected void CheckResponseMessage(HttpResponseMessage response)
        {
            // A missing response is treated as a failure that can be retried.
            if (response != null)
            {
                if (response.IsSuccessStatusCode)
                {
                    this.Succeed();
                }
                else
                {
                    this.LogError(response);
                    // A 401 is not retried: the item fails at once and the uploader is flagged
                    // Unauthorized.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        this.Fail();
                        this.httpUploader.Unauthorized = true;
                    }
                    else
                    {
                        this.RetryIfFailed();
                    }
                }
            }
            else
            {
                this.RetryIfFailed();
            }
        }

        protected virtual void Fail()
        {
            this.Status = UploadStatus.Failed;
            // Children are skipped rather than queued, since only Succeed ever enqueues them.
            foreach (var uploadItem in this.Children)
            {
                uploadItem.Skip();
            }

            this.httpUploader.BreakUpload();
        }

        protected virtual void RetryIfFailed()
        {
            // Allows ten attempts in total: after attempt 9 fails, Attempts is 9, so the item is
            // retried; when attempt 10 fails, Attempts is 10, so it fails and MaxCountReached is
            // set.
            if (this.Attempts < 10 && !this.shouldSkip && !this.httpUploader.Canceled)
            {
                if (this.Attempts > 3)
                {
                    // Back-off starts from the fourth attempt, at 800 ms after attempt 4 and
                    // rising to 1800 ms after attempt 9, and it blocks the calling thread.
                    Thread.Sleep(200 * this.Attempts);
                }

                this.Retry();
            }
            else
            {
                this.Fail();
                this.httpUploader.MaxCountReached = true;
            }
        }

        protected virtual void Retry()
        {
            this.Status = UploadStatus.PendingRetry;
            // The item re-enters the shared queue, and its next Process call increments Attempts
            // again.
            UploadQueue.Enqueue(new[] { this });
            this.httpUploader.SetUploadProgress(false);
        }

        protected virtual void Succeed()
        {
            this.Status = UploadStatus.Succeeded;
            // Subclasses can populate their children here before they are enqueued.
            this.PrepareChildren();
            UploadQueue.Enqueue(this.Children.ToArray());
            this.httpUploader.SetUploadProgress(true);
            // The local file is deleted only after a successful upload, once the children have
            // been queued.
            System.IO.File.Delete(this.FileName);
        }

        protected virtual void OnUnexpectedError(Exception ex)
        {
            this.RetryIfFailed();
        }

        protected virtual void PrepareChildren()
        {
        }

        public async Task<bool> WaitForCompletion()
        {
            await this.semaphore.WaitAsync();
            // Returns true for any completed status or a pending skip request, and false only if
            // the event is released while neither holds.
            return this.Status == UploadStatus.Succeeded || this.Status == UploadStatus.Skipped || this.shouldSkip
                   || this.Status == UploadStatus.Failed;
        }

        public static long GetFileSizeInKb(string fullName)
        {
            // Returns -1 when the size cannot be read; sizes are truncated, so a 1500-byte file
            // reports 1 KB.
            var fileSizeInKb = -1L;
            try
            {
                var fileInfo = new FileInfo(fullName);
                fileSizeInKb = fileInfo.Length / 1024;
            }
            catch (Exception)
            {
            }

            return fileSizeInKb;
        }

        protected void LogFail()
        {
            this.httpUploader.UploadLogger.AddLogEntryDirect(string.Format(
                "Uploading {0} '{1}' ({2} KB) failed {3} times. Giving up.",
                this.ObjectType,
                Path.GetFileName(this.FileName),
                GetFileSizeInKb(this.FileName),
                this.Attempts));
        }

        protected void LogRetry()
        {
            this.httpUploader.UploadLogger.AddLogEntryDirect("Uploading " + this.ObjectType + " '"
                                                             + Path.GetFileName(this.FileName) + "' failed. Retrying...");
        }

        protected void LogSucceed()
        {
            this.httpUploader.UploadLogger.AddLogEntryDirect("Uploading " + this.ObjectType + " '"
                                                             + Path.GetFileName(this.FileName) + "' successfully.");
        }

        protected void LogExecuteUpload()
        {
            this.httpUploader.UploadLogger.AddLogEntryDirect(string.Format(
                "Uploading {0} '{1}', Attempt {2}...",
                this.ObjectType,
                Path.GetFileName(this.FileName),
                this.Attempts));
        }

        protected void LogException(Exception ex)
        {
            this.httpUploader.UploadLogger.AddLogEntryException(
                "Uploading " + this.ObjectType + " '" + Path.GetFileName(this.FileName) + "' failed. Reason: "
                + ex.GetType().Name, ex);
        }

        protected void LogError(HttpResponseMessage response)
        {
            this.httpUploader.UploadLogger.AddLogEntryDirect(
                "- Upload ERROR '" + Path.GetFileName(this.FileName) + "' --- StatusCode: " + response.StatusCode);
        }
    }
}
