/*
 * Process-wide queue of upload items worked on by a fixed set of background runners. Enqueue marks
 * the items as pending and notifies the runners. Each runner then takes items from the shared
 * queue on its own long-running task until the queue is empty. All queue access goes through
 * queueLock, and each runner's start and stop state goes through its own runnerLock.
 */
using Quadato.IxmeZo.StoreShareView.Upload.UploadItems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Quadato.IxmeZo.StoreShareView.Upload
{
    public sealed class UploadQueue
    {
        /// <summary>
        /// Works on at most one background task at a time, taking items from the shared queue one
        /// after another.
        /// </summary>
        private class UploadRunner
        {
            public UploadItem CurrentUploadItem { get; private set; }
            readonly object runnerLock = new object();

            static int idSequence;
            public int Id { get; } = ++idSequence;

            bool isRunning;
            public void Notify()
            {
                UploadItem initialUploadItem;

                lock (runnerLock)
                {
                    // If a task is already running, nothing more is needed: Enqueue adds items
                    // before it notifies, so the running loop will find them on its next dequeue.
                    if (isRunning)
                    {
                        return;
                    }

                    initialUploadItem = GetNextUploadItem();
                    if (initialUploadItem == null)
                    {
                        return;
                    }

                    isRunning = true;
                }

                // LongRunning asks for a dedicated thread, because items are processed by blocking
                // calls.
                Task.Factory.StartNew(
                    () =>
                    {
                        WorkOnUploadItems(initialUploadItem);
                    },
                    TaskCreationOptions.LongRunning);
            }

            private void WorkOnUploadItems(UploadItem initialUploadItem)
            {
                var isInitialItem = true;
                while (true)
                {
                    UploadItem workItem;
                    lock (runnerLock)
                    {
                        // isRunning is cleared under the same lock that Notify checks. A Notify
                        // that comes after an empty dequeue therefore starts a new task instead of
                        // getting lost.
                        workItem = isInitialItem ? initialUploadItem : GetNextUploadItem();
                        if (workItem == null)
                        {
                            isRunning = false;
                            break;
                        }
                    }

                    CurrentUploadItem = workItem;
                    workItem.Process();
                    CurrentUploadItem = null;

                    isInitialItem = false;
                }
            }
        }

        private static readonly UploadQueue instance = new UploadQueue();

        private readonly Queue<UploadItem> uploadItemQueue = new Queue<UploadItem>();
        private readonly List<UploadRunner> uploadRunners;
        private bool limitUploadRunners;

        private readonly object queueLock = new object();

        static UploadQueue()
        {
        }

        private UploadQueue()
        {
            // Half the processor count, with at least one runner. For example, 8 processors give 4
            // runners and 1 processor gives 1.
            var uploadRunnerCount = Math.Max(Environment.ProcessorCount / 2, 1);
            uploadRunners = Enumerable.Range(1, uploadRunnerCount).Select(x => new UploadRunner()).ToList();
        }

        public static void Enqueue(params UploadItem[] uploadItems)
        {
            if (uploadItems == null)
            {
                throw new ArgumentNullException(nameof(uploadItems));
            }

            // Only new items or items waiting for a retry are queued, so items that are already
            // pending are not added twice.
            uploadItems = uploadItems.Where(x => x.Status == UploadStatus.NotAdded || x.Status == UploadStatus.PendingRetry).ToArray();

            lock (instance.queueLock)
            {
                foreach (var uploadItem in uploadItems)
                {
                    instance.uploadItemQueue.Enqueue(uploadItem);
                    uploadItem.Status = UploadStatus.Pending;
                }
            }

            if (uploadItems.Length > 0)
            {
                // With the limit on, half the runners are notified, with at least one. For
                // example, 4 runners give 2.
                var runnerCount = instance.limitUploadRunners ? Math.Max(instance.uploadRunners.Count() / 2, 1) : instance.uploadRunners.Count();
                for (var runnerIndex = 0; runnerIndex < runnerCount; runnerIndex++)
                {
                    instance.uploadRunners[runnerIndex].Notify();
                }
            }
        }

        /// <summary>
        /// The matching items stay in the queue and are only marked through Skip.
        /// </summary>
        public static void SkipItemsOfProject(string projectId)
        {
            lock (instance.queueLock)
            {
                foreach (var uploadItem in instance.uploadItemQueue)
                {
                    if (uploadItem.ProjectId == projectId)
                    {
                        uploadItem.Skip();
                    }
                }
            }
        }

        /// <summary>
        /// Only checks items still waiting in the queue; an item a runner has already taken out is
        /// not counted.
        /// </summary>
        public static bool HasItemsOfProject(string projectId)
        {
            lock (instance.queueLock)
            {
                if (instance.uploadItemQueue.Any(x => x.ProjectId == projectId))
                {
                    return true;
                }
            }

            return false;
        }

        public static void LimitUploadRunners(bool limit)
        {
            instance.limitUploadRunners = limit;
        }

        private static UploadItem GetNextUploadItem()
        {
            lock (instance.queueLock)
            {
                if (instance.uploadItemQueue.Count > 0)
                {
                    return instance.uploadItemQueue.Dequeue();
                }

                return null;
            }
        }
    }
}
