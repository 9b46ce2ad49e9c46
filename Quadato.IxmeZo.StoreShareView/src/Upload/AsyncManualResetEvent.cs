/*
 * An awaitable manual-reset signal built on a TaskCompletionSource. WaitAsync hands out the
 * current task, Set completes it so every holder continues, and Reset installs a fresh source only
 * once the old one has completed. All three lock the same object, so swapping the source cannot
 * interleave with a wait or a set.
 */
using System.Threading.Tasks;

namespace Quadato.IxmeZo.StoreShareView.Upload
{
    public class AsyncManualResetEvent
    {
        private readonly object resetLock = new object();
        /// <summary>
        /// Once completed, this source is replaced rather than reused, so tasks handed out before
        /// Reset stay completed.
        /// </summary>
        private TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();

        /// <summary>
        /// 异步等待事件触发
        /// </summary>
        /// <returns>等待任务，当事件被触发时完成</returns>
        public Task WaitAsync()
        {
            lock (resetLock)
            {
                return taskCompletionSource.Task;
            }
        }

        /// <summary>
        /// 触发事件，允许所有等待的任务继续执行
        /// </summary>
        public void Set()
        {
            lock (resetLock)
            {
                // A second Set finds the task already completed and does nothing.
                taskCompletionSource.TrySetResult(true);
            }
        }

        /// <summary>
        /// 重置事件的状态，允许再次触发
        /// </summary>
        public void Reset()
        {
            lock (resetLock)
            {
                // An uncompleted source is kept, so pending waiters are not stranded on a task
                // nothing can complete.
                if (taskCompletionSource.Task.IsCompleted)
                {
                    // 重置TaskCompletionSource
                    taskCompletionSource = new TaskCompletionSource<bool>();
                }
            }
        }
    }
}
