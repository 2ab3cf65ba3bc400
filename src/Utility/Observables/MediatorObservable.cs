/*
 * Exposes a value computed fresh on every request by an async getter, with no caching, and
 * re-notifies subscribers whenever any of its source observables changes. A subscription registers
 * one relay on each source. Each time a source fires, the relay calls the plain callback or, for
 * value callbacks, awaits the getter and passes the fresh result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.Utility.Observables
{
    public class MediatorObservable<T> : IObservable<T>
    {
        private static readonly Logger logger = Logger.Create<MediatorObservable<T>>(LogLevel.Info);

        private readonly IObservable[] sources;
        private readonly Func<Task<T>> getter;
        
        public MediatorObservable(Func<Task<T>> getter, params IObservable[] sources)
        {
            this.sources = sources;
            this.getter = getter;
        }
        
        public async Task<T> GetValue()
        {
            logger.Trace("GetValue");
            return await getter();
        }

        public ISubscription Subscribe(Action callback, bool invoke = true)
        {
            logger.Trace("Subscribe", invoke);
            // The plain callback is wrapped only for exception logging; it never calls the getter.
            return SubscribeInternal(() => TryInvoke(callback), invoke);
        }

        public ISubscription Subscribe(Action<T> callback, bool invoke = true)
        {
            logger.Trace("Subscribe", invoke);
            return SubscribeInternal(() => TryInvoke(callback), invoke);
        }

        private ISubscription SubscribeInternal(Action callbackInvoker, bool invoke)
        {
            var subscription = new Subscriptions();
            // Sources are subscribed with invoke false so they do not fire immediately; the single
            // optional call below means a new subscriber is invoked once, not once per source.
            subscription.Add(sources.Select(source => source.Subscribe(callbackInvoker, false)));
            if (invoke)
            {
                callbackInvoker();
            }
            return subscription;
        }
        
        private void TryInvoke(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Runs without being awaited. Each notification performs its own getter call, and nothing
        /// orders the results of overlapping calls. Exceptions from both the getter and the
        /// callback are logged here.
        /// </summary>
        private async void TryInvoke(Action<T> callback)
        {
            try
            {
                var value = await getter();
                callback(value);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
        
        public override string ToString()
        {
            return GetType().GetDisplayName() ?? "";
        }
    }
}
