/*
 * Single-holder async lock. With force set, TryEnter waits until the lock is free and returns
 * true; without it, TryEnter returns false at once if the lock is held.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ElteVan.Mimicry.Utility.Threading
{
    public class SemaphoreMonitor
    {
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        public async Task<bool> TryEnter(bool force)
        {
            return await semaphore.WaitAsync(force ? -1 : 0);
        }

        public void Exit()
        {
            semaphore.Release();
        }
    }
}
