using System;
using System.Threading;

namespace ElteVan.Mimicry.Utility.Events.Subscriptions
{
    /// <summary>
    /// Runs the given action on the first Unsubscribe; later calls do nothing.
    /// </summary>
    public class Subscription : ISubscription
    {
        private Action onUnsubscribe;

        public Subscription(Action onUnsubscribe)
        {
            this.onUnsubscribe = onUnsubscribe;
        }

        public void Unsubscribe()
        {
            Interlocked.Exchange(ref onUnsubscribe, null)?.Invoke();
        }
    }
}
