/*
 * Wraps a TaskCompletionSource: consumers await Task, and the producer completes it once with a
 * value, an exception or cancellation.
 */
using System;
using System.Threading.Tasks;

namespace ElteVan.Mimicry.Utility.Threading
{
    /// <summary>
    /// The same as Promise, with a result value.
    /// </summary>
    public class Promise<T>
    {
        private readonly TaskCompletionSource<T> taskCompletionSource = new TaskCompletionSource<T>();

        public Task<T> Task => taskCompletionSource.Task;

        public bool TryResolve(T value)
        {
            return taskCompletionSource.TrySetResult(value);
        }

        public void Resolve(T value)
        {
            // Resolve, Reject and Cancel throw InvalidOperationException once the task is
            // complete; the Try forms return false instead.
            taskCompletionSource.SetResult(value);
        }

        public bool TryReject(Exception exception)
        {
            return taskCompletionSource.TrySetException(exception);
        }

        public void Reject(Exception exception)
        {
            taskCompletionSource.SetException(exception);
        }

        public void Cancel()
        {
            // There is no TryCancel, so cancelling a promise that is already complete throws.
            taskCompletionSource.SetCanceled();
        }
    }
}
