/*
 * Turns each release of the Pause button into a call to the most recently subscribed back action,
 * checked once per frame. Menus subscribe an action and get back a subscription whose Unsubscribe
 * removes that entry, so the list behaves as a stack of handlers. Handling is skipped while any
 * Lock is outstanding and is throttled to one event per Delay seconds.
 */
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Routing
{
    public class EscHandler : SceneSingleton<EscHandler>
    {
        private const float Delay = 0.1f;

        /// <summary>
        /// Kept in subscription order; only the last entry is invoked.
        /// </summary>
        private readonly List<EscHandlerSubscription> subscriptions = new List<EscHandlerSubscription>();

        private float lastEventTime;

        /// <summary>
        /// Lock and Unlock must be paired: two Locks need two Unlocks before handling resumes.
        /// </summary>
        private int lockCount;

        private void Update()
        {
            if (RewiredController.GetButtonUp("Pause"))
            {
                if (lockCount != 0)
                {
                    logger.Warn("handling locked", lockCount);
                    return;
                }

                // With Delay at 0.1, an event handled at 5.00 blocks a release at 5.05 but lets
                // one at 5.10 through; blocked presses do not move lastEventTime.
                if (Time.time < lastEventTime + Delay)
                {
                    logger.Warn("handling throttled");
                    return;
                }

                if (!subscriptions.TryGetLast(out var subscription))
                {
                    logger.Warn("no action found");
                    return;
                }

                lastEventTime = Time.time;
                subscription.action();
            }
        }

        public ISubscription Subscribe(Func<Task> action)
        {
            return Subscribe(() => action().DontWait());
        }

        public ISubscription Subscribe(Action action)
        {
            var subscription = new EscHandlerSubscription(action, Unsubscribe);
            subscriptions.Add(subscription);
            return subscription;
        }

        public void Lock()
        {
            lockCount++;
        }

        public void Unlock()
        {
            lockCount--;
        }

        private void Unsubscribe(EscHandlerSubscription subscription)
        {
            // List.Remove matches by reference here, since EscHandlerSubscription does not
            // override Equals; removing an entry a second time does nothing.
            subscriptions.Remove(subscription);
        }
    }

    public class EscHandlerSubscription : ISubscription
    {
        public readonly Action action;
        private readonly Action<EscHandlerSubscription> unsubscribe;

        public EscHandlerSubscription(Action action, Action<EscHandlerSubscription> unsubscribe)
        {
            this.action = action;
            this.unsubscribe = unsubscribe;
        }

        public void Unsubscribe()
        {
            unsubscribe(this);
        }
    }
}
