/*
 * Non-blocking lock flag. TryEnter succeeds only for the call that switches the state from Free to
 * Sending, and Exit sets it back to Free.
 */
using System.Threading;

namespace ElteVan.Mimicry.Utility.Threading
{
    public class MonitorSlim
    {
        private const int Free = 0;
        private const int Sending = 1;

        private int state;

        public bool TryEnter()
        {
            return Interlocked.CompareExchange(ref state, Sending, Free) == Free;
        }

        public void Exit()
        {
            Interlocked.Exchange(ref state, Free);
        }
    }
}
