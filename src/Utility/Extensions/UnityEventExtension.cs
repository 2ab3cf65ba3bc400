/*
 * Turns UnityEvent listeners into ISubscription objects. Each action is wrapped in a fresh
 * listener delegate that the returned subscription later removes. Task-returning actions are
 * started through DontWait without being awaited, and SubscribeOnce builds on Subscribe.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine.Events;

namespace ElteVan.Mimicry.Utility.Extensions
{
    /// <summary>
    /// Adds a listener and returns the subscription that removes it.
    /// </summary>
    public static class UnityEventExtension
    {
        public static ISubscription Subscribe(this UnityEvent unityEvent, Action action)
        {
            // A fresh wrapper per call means the same action subscribed twice gets two listeners,
            // and each subscription removes only its own.
            UnityAction listener = () => action();
            unityEvent.AddListener(listener);
            return new Subscription(() => unityEvent.RemoveListener(listener));
        }

        public static ISubscription Subscribe(this UnityEvent unityEvent, Func<Task> action)
        {
            return unityEvent.Subscribe(() => action().DontWait());
        }

        public static ISubscription Subscribe<T>(this UnityEvent<T> unityEvent, Action<T> action)
        {
            UnityAction<T> listener = value => action(value);
            unityEvent.AddListener(listener);
            return new Subscription(() => unityEvent.RemoveListener(listener));
        }

        public static ISubscription Subscribe<T>(this UnityEvent<T> unityEvent, Action action)
        {
            return unityEvent.Subscribe<T>(_ => action());
        }

        public static ISubscription Subscribe<T>(this UnityEvent<T> unityEvent, Func<T, Task> action)
        {
            return unityEvent.Subscribe<T>(value => action(value).DontWait());
        }

        /// <summary>
        /// The action runs on the first invocation only, then the listener removes itself.
        /// </summary>
        public static ISubscription SubscribeOnce(this UnityEvent unityEvent, Action action)
        {
            // Declared before assignment so the lambda captures the variable; it holds the
            // subscription before the event can reach the listener.
            ISubscription subscription = null;
            subscription = unityEvent.Subscribe(() =>
            {
                // Removed before the action runs, so an action that invokes the event again, or
                // throws, does not cause a second run.
                subscription.Unsubscribe();
                action();
            });
            return subscription;
        }

        public static ISubscription SubscribeOnce(this UnityEvent unityEvent, Func<Task> action)
        {
            return unityEvent.SubscribeOnce(() => action().DontWait());
        }
    }
}
