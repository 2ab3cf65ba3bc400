/*
 * Keeps one list of wrapped handlers per event type. Subscribe stores the caller's delegate beside
 * a wrapper that takes IEvent, and Dispatch finds the list by the event's runtime type and walks a
 * snapshot of it. Both the returned subscription and Unsubscribe go through Remove, which flags
 * the entry inactive before dropping it.
 */
using System;
using System.Collections.Generic;
using ISubscription = ElteVan.Mimicry.Utility.Events.Subscriptions.ISubscription;
using Subscription = ElteVan.Mimicry.Utility.Events.Subscriptions.Subscription;

namespace ElteVan.Mimicry.Utility.Events
{
    /// <summary>
    /// Typed in-process publish/subscribe. Dispatch delivers synchronously, in subscription order,
    /// to the handlers subscribed at that moment; late subscribers get no replay. A handler removed
    /// during a dispatch is not called by it, and a failing handler is logged without stopping the
    /// others.
    /// </summary>
    public static class EventBus
    {
        private static readonly Logger logger = Logger.Create(typeof(EventBus), LogLevel.Info);
        /// <summary>
        /// Keyed by the exact event type; a list is created on the first subscription and stays in
        /// the map after it empties.
        /// </summary>
        private static readonly Dictionary<Type, List<Handler>> handlers = new();

        // Methods

        public static ISubscription Subscribe<T>(Action<T> handler) where T : IEvent
        {
            return Add(typeof(T), handler, e => handler((T)e));
        }

        public static ISubscription Subscribe<T>(Action handler) where T : IEvent
        {
            // Original is the parameterless Action here, so Unsubscribe<T>, which compares against
            // an Action<T>, never finds this entry; it leaves only through its subscription.
            return Add(typeof(T), handler, _ => handler());
        }

        public static void Unsubscribe<T>(Action<T> handler) where T : IEvent
        {
            if (handlers.TryGetValue(typeof(T), out var list))
            {
                // Delegates compare equal by target and method, so a handler subscribed twice
                // loses only its earliest entry per call.
                var found = list.Find(it => Equals(it.Original, handler));
                if (found != null)
                {
                    Remove(list, found);
                }
            }
        }

        public static void Dispatch<T>(T e) where T : IEvent
        {
            // The lookup uses e.GetType(), not T, so handlers subscribed for a base type or
            // interface are not called for a derived event.
            if (!handlers.TryGetValue(e.GetType(), out var list))
            {
                return;
            }

            foreach (var handler in list.ToArray())
            {
                // Skips handlers removed by an earlier handler in this same dispatch, which are
                // still in the snapshot.
                if (!handler.Active)
                {
                    continue;
                }

                try
                {
                    handler.Invoke(e);
                }
                catch (Exception exception)
                {
                    logger.Error(exception);
                }
            }
        }

        private static ISubscription Add(Type type, Delegate original, Action<IEvent> invoke)
        {
            if (!handlers.TryGetValue(type, out var list))
            {
                handlers[type] = list = new List<Handler>();
            }

            var handler = new Handler { Original = original, Invoke = invoke, Active = true };
            list.Add(handler);
            // Releasing twice does nothing more, because the second List.Remove finds no entry.
            return new Subscription(() => Remove(list, handler));
        }

        private static void Remove(List<Handler> list, Handler handler)
        {
            handler.Active = false;
            list.Remove(handler);
        }

        private class Handler
        {
            public Delegate Original;
            public Action<IEvent> Invoke;
            public bool Active;
        }
    }
}
