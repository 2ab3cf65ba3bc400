/*
 * An observable whose value comes from an async getter. The value is cached by a CachedObservable
 * given a 15-second span, and invalidated whenever any source observable reports a change. Sources
 * are subscribed lazily: the first observer subscribes every source without immediate invocation,
 * and the last observer to leave unsubscribes them all. observerCount tracks this. Each source
 * gets its own SourceObserver, and all of them invalidate the one shared cache.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.Utility.Observables
{
    public class MediatorObservable<T> : IObservable<T>
    {
        private static readonly Logger logger = Logger.Create<MediatorObservable<T>>(LogLevel.Info);

        private readonly CachedObservable<T> cache;
        private readonly IObservable[] sources;
        /// <summary>
        /// Number of live subscriptions, changed only through Interlocked. The step from 0 to 1
        /// subscribes the sources, and the step from 1 to 0 releases them.
        /// </summary>
        private int observerCount;
        /// <summary>
        /// Holds only the source subscriptions. Each Subscribe call builds its own local set, which
        /// it returns to the caller.
        /// </summary>
        private readonly Subscriptions subscriptions = new Subscriptions();

        public MediatorObservable(Func<Task<T>> getter, params IObservable[] sources)
        {
            cache = new CachedObservable<T>(getter, TimeSpan.FromSeconds(15));
            this.sources = sources;
        }

        public async Task<T> GetValue()
        {
            logger.Trace("GetValue");
            await ExpireIfUnobserved();
            return await cache.GetValue();
        }

        /// <summary>
        /// An unobserved mediator holds no source subscriptions, so no source change reaches its
        /// cache: its value is fetched afresh.
        /// </summary>
        private Task ExpireIfUnobserved() => observerCount == 0 ? cache.Reset() : Task.CompletedTask;

        public ISubscription Subscribe(Action callback, bool invoke = true)
        {
            return Subscribe(_ => callback(), invoke);
        }

        public ISubscription Subscribe(Action<T> callback, bool invoke = true)
        {
            logger.Trace("Subscribe", invoke);

            var subscriptions = new Subscriptions();
            // The Task is discarded, so the reset starts before the cache subscription but may
            // finish after it.
            _ = ExpireIfUnobserved();
            // The returned set bundles the release of the observer count with the cache
            // subscription, so a single unsubscribe undoes both.
            subscriptions.Add(new Subscription(OnUnsubscribed));
            subscriptions.Add(cache.Subscribe(callback, invoke));

            OnSubscribed();
            return subscriptions;
        }

        private void OnSubscribed()
        {
            if (Interlocked.Increment(ref observerCount) == 1) {
                this.subscriptions.Add(sources.Select(SubscribeOnSource));
            }

            logger.Trace("OnSubscribed", observerCount);
        }

        private ISubscription SubscribeOnSource(IObservable source)
        {
            var observer = new SourceObserver(source, cache);
            // invoke is false, so subscribing to a source does not invalidate the cache right
            // away.
            return source.Subscribe(observer.OnSourceUpdated, false);
        }

        private void OnUnsubscribed()
        {
            if (Interlocked.Decrement(ref observerCount) == 0) {
                this.subscriptions.UnsubscribeAll();
            }

            logger.Trace("OnUnsubscribed", observerCount);
        }

        public override string ToString() => GetType().GetDisplayName() ?? "";

        private class SourceObserver
        {
            private readonly IObservable source;
            private readonly CachedObservable<T> child;

            public SourceObserver(IObservable source, CachedObservable<T> child)
            {
                this.source = source;
                this.child = child;
            }

            /// <summary>
            /// This is async void, so these catches are the only place invalidation errors are
            /// handled. Cancellations are logged at the normal level, and every other failure is
            /// logged as an error.
            /// </summary>
            public async void OnSourceUpdated()
            {
                logger.Trace("OnSourceUpdated", source);

                try {
                    await child.Invalidate();
                }
                catch (OperationCanceledException e) {
                    logger.Log("OnSourceUpdated", e.Message);
                }
                catch (Exception e) {
                    logger.Error(e);
                }
            }
        }
    }
}
