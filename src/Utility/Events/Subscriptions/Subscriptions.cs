/*
 * Holds subscriptions in a list guarded by a lock, and Add returns the collection so calls chain.
 * UnsubscribeAll takes and clears the list under the lock, then releases the taken items outside
 * it.
 */
using System.Collections.Generic;

namespace ElteVan.Mimicry.Utility.Events.Subscriptions
{
    /// <summary>
    /// Collects subscriptions to release them together; stays usable after UnsubscribeAll.
    /// </summary>
    public class Subscriptions : ISubscription
    {
        private readonly List<ISubscription> subscriptions = new();

        public Subscriptions Add(ISubscription subscription)
        {
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }
            return this;
        }

        public Subscriptions Add(IEnumerable<ISubscription> range)
        {
            foreach (var subscription in range)
            {
                Add(subscription);
            }
            return this;
        }

        public void UnsubscribeAll()
        {
            ISubscription[] released;
            lock (subscriptions)
            {
                // Subscriptions added while the taken ones are being released go into the emptied
                // list and wait for the next release.
                released = subscriptions.ToArray();
                subscriptions.Clear();
            }

            foreach (var subscription in released)
            {
                // Null entries are skipped.
                subscription?.Unsubscribe();
            }
        }

        public void Unsubscribe()
        {
            UnsubscribeAll();
        }
    }
}
