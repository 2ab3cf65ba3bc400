/*
 * Holds a value that callers set directly and pushes each new value to the registered callbacks. A
 * WaitingQueue lock guards the callback list, and adding, removing and notifying all take it, so
 * the list does not change while SetValue iterates over it. Reads never wait: GetValue returns the
 * current field value at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Threading;

namespace ElteVan.Mimicry.Utility.Observables
{
    public class MutableObservable<T> : IObservable<T>
    {
        private static readonly Logger logger = Logger.Create<MutableObservable<T>>(LogLevel.Info);

        private T value;

        private readonly WaitingQueue callbacksLock = new WaitingQueue();
        private readonly List<Action<T>> callbacks = new List<Action<T>>();

        public MutableObservable(T initialValue)
        {
            value = initialValue;
        }

        public Task<T> GetValue()
        {
            logger.Trace("GetValue");

            return Task.FromResult(value);
        }

        internal T GetValueSync() => value;

        /// <summary>
        /// The field is updated before the lock is awaited, and TryInvoke reads the field when it
        /// calls back. If SetValue(a) and SetValue(b) overlap, both notification rounds may
        /// therefore pass b.
        /// </summary>
        public async void SetValue(T newValue)
        {
            logger.Trace("SetValue", value, newValue);
            value = newValue;

            using (await callbacksLock.Wait()) {
                foreach (var callback in callbacks) {
                    TryInvoke(callback);
                }
            }
        }

        public ISubscription Subscribe(Action callback, bool invoke = true) => Subscribe(_ => callback(), invoke);

        public ISubscription Subscribe(Action<T> callback, bool invoke = true)
        {
            logger.Trace("Subscribe", invoke);

            SubscribeInternal(callback, invoke);
            // Removal matches by delegate reference. The Action overload's wrapper lambda is still
            // removed correctly, because this closure holds that same instance.
            return new Subscription(() => Unsubscribe(callback));
        }

        private async void SubscribeInternal(Action<T> callback, bool invoke)
        {
            using (await callbacksLock.Wait()) {
                callbacks.Add(callback);
            }

            if (invoke) {
                TryInvoke(callback);
            }
        }

        private async void Unsubscribe(Action<T> callback)
        {
            logger.Trace("Unsubscribe");

            using (await callbacksLock.Wait()) {
                callbacks.Remove(callback);
            }
        }

        private void TryInvoke(Action<T> callback)
        {
            try {
                callback(value);
            }
            catch (Exception e) {
                // Failures are logged and swallowed, so one failing callback does not stop the
                // others from being called.
                logger.Error(e);
            }
        }

        public override string ToString()
        {
            return GetType().GetDisplayName() + " { " + value.GetDisplayValue() + " }";
        }
    }
}
