/*
 * Lets one caller at a time, in arrival order, hold a handle; disposing the handle, typically with
 * using, lets the next waiter in. Each handle must be disposed exactly once, because the queue has
 * a single slot.
 */
using System.Threading.Tasks;

namespace ElteVan.Mimicry.Utility.Threading
{
    public class WaitingQueue
    {
        private readonly SemaphoreQueue queue = new SemaphoreQueue(1);

        public async Task<WaitingQueueHandle> Wait()
        {
            await queue.WaitAsync();
            return new WaitingQueueHandle(queue);
        }
    }

    public class WaitingQueueHandle : System.IDisposable
    {
        private readonly SemaphoreQueue queue;

        public WaitingQueueHandle(SemaphoreQueue queue)
        {
            this.queue = queue;
        }

        public void Dispose()
        {
            queue.Release();
        }
    }
}
