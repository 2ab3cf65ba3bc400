/*
 * Wraps a TaskCompletionSource so that one party can await Task while another completes it.
 * Resolve, Reject and Cancel throw if the task has already completed; the Try variants return
 * false instead. Resolving gives a null result.
 */
using System;
using System.Threading.Tasks;

namespace ElteVan.Mimicry.Utility.Threading
{
    public class Promise
    {
        private readonly TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();

        public Task Task => taskCompletionSource.Task;

        public bool TryResolve()
        {
            return taskCompletionSource.TrySetResult(null);
        }

        public void Resolve()
        {
            taskCompletionSource.SetResult(null);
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
            taskCompletionSource.SetCanceled();
        }
    }
}
