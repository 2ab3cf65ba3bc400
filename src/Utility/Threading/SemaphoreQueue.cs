/*
 * Limits concurrent holders to maxThreadCount and hands out slots in the order WaitAsync was
 * called.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace ElteVan.Mimicry.Utility.Threading
{
    public class SemaphoreQueue
    {
        private readonly SemaphoreSlim semaphore;
        private readonly ConcurrentQueue<TaskCompletionSource<bool>> queue = new ConcurrentQueue<TaskCompletionSource<bool>>();

        public SemaphoreQueue(int maxThreadCount)
        {
            // The initial and maximum counts are equal, so a Release beyond that count throws
            // SemaphoreFullException.
            semaphore = new SemaphoreSlim(maxThreadCount, maxThreadCount);
        }

        public Task WaitAsync()
        {
            var taskSource = new TaskCompletionSource<bool>();
            queue.Enqueue(taskSource);

            WaitAsyncInternal();

            return taskSource.Task;
        }

        /// <summary>
        /// Each call acquires one slot and then completes the oldest queued task rather than its
        /// own. Callers are therefore released in enqueue order, whichever internal wait wins the
        /// semaphore.
        /// </summary>
        private async void WaitAsyncInternal()
        {
            await semaphore.WaitAsync();

            if (queue.TryDequeue(out var taskSource))
            {
                taskSource.SetResult(true);
            }
        }

        public void Release()
        {
            semaphore.Release();
        }
    }
}
