/*
 * Caches a value produced by an async getter and pushes it to subscribed callbacks whenever it is
 * set or refreshed. The value counts as stale once it is older than the expiration period. Reads,
 * writes and refreshes of the cached state run inside stateLock, taken by awaiting
 * stateLock.Wait() and released when the returned handle is disposed. The callback list is guarded
 * separately by callbacksLock. The updating completion source marks a refresh in flight, and
 * invalidateLock makes overlapping Invalidate calls collapse into one.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Threading;
using System.Collections.Generic;

namespace ElteVan.Mimicry.Utility.Observables
{
    public class CachedObservable<T> : IObservable<T>
    {
        private static readonly Logger logger = Logger.Create<CachedObservable<T>>(LogLevel.Info);
        
        /// <summary>
        /// Registered subscribers; entries are added and removed only while callbacksLock is held,
        /// so notification loops never see the list change mid-iteration.
        /// </summary>
        private readonly List<Action<T>> callbacks = new List<Action<T>>();
        private readonly WaitingQueue stateLock = new WaitingQueue();
        private readonly WaitingQueue callbacksLock = new WaitingQueue();
        
        /// <summary>
        /// Taken with TryEnter, so a second Invalidate arriving while one runs returns at once
        /// instead of queuing.
        /// </summary>
        private readonly MonitorSlim invalidateLock = new MonitorSlim();
        
        private readonly Func<Task<T>> valueGetter;
        private readonly TimeSpan expirationPeriod;
        
        private DateTime lastUpdateTime = DateTime.MinValue;
        private T value;

        /// <summary>
        /// Starts out already cancelled so that it reads as completed: DebugState shows Expired
        /// rather than Updating, Invalidate does not wait, and Reset's TrySetCanceled returns false
        /// before any update.
        /// </summary>
        private TaskCompletionSource<T> updating = new TaskCompletionSource<T>().Also(it => it.SetCanceled());
        
        public CachedObservable(Func<Task<T>> valueGetter, TimeSpan expirationPeriod)
        {
            this.valueGetter = valueGetter;
            this.expirationPeriod = expirationPeriod;
        }
        
        /// <summary>
        /// Expired when more than expirationPeriod has passed since the last successful set; with a
        /// 30 s period, a read 31 s after the update is expired, and one at exactly 30 s is not,
        /// since the comparison is strict. Setting true moves lastUpdateTime to MinValue, which
        /// makes the next read expired; setting false stamps the current UTC time.
        /// </summary>
        private bool IsExpired
        {
            get => DateTime.UtcNow - lastUpdateTime > expirationPeriod;
            set => lastUpdateTime = value ? DateTime.MinValue : DateTime.UtcNow;
        }

        private string DebugState
        {
            get
            {
                if (updating.Task.IsCompleted)
                {
                    return IsExpired ? "Expired" : "Valid"; 
                }
                return "Updating";
            }
        }

        public async Task<T> GetValue()
        {
            logger.Trace("GetValue", DebugState);
            // The expiry check and the refresh happen under the same lock, so concurrent readers
            // of a stale value wait for one refresh rather than each starting their own. If the
            // refresh fails, the previous value is returned and the value stays expired, so the
            // next call retries.
            using(await stateLock.Wait())
            {
                if (IsExpired)
                {
                    await Update();
                }
                return value;
            }
        }
        
        public async Task SetValue(T newValue)
        {
            logger.Trace("SetValue", DebugState, callbacks.Count);
            using (await stateLock.Wait())
            {
                value = newValue;
                IsExpired = false;
                // Subscribers are notified while stateLock is still held, so each sees the value
                // just written rather than a later one.
                await TryInvoke();
            }
        }

        public async Task Invalidate()
        {
            logger.Trace("Invalidate", DebugState);
            if (invalidateLock.TryEnter())
            {
                // WhenAny completes when the in-flight refresh ends, whether it succeeds, fails or
                // is cancelled, and does not rethrow its exception. The refresh then runs even if
                // the value is not expired.
                await Task.WhenAny(updating.Task);
                using (await stateLock.Wait())
                {
                    await Update();
                }
                invalidateLock.Exit();
            }
        }

        public async Task Reset()
        {
            logger.Trace("Reset", DebugState);
            // If a refresh is in flight, cancelling it succeeds and no lock is taken; C# allows
            // using on null. That refresh's later TrySetResult then returns false, so it neither
            // marks the value fresh nor notifies subscribers. Otherwise Reset waits for stateLock
            // like the other writers.
            using (updating.TrySetCanceled() ? null : await stateLock.Wait())
            {
                IsExpired = true;
                value = default;
            }
        }

        public ISubscription Subscribe(Action callback, bool invoke = true)
        {
            return Subscribe(_ => callback(), invoke);
        }

        public ISubscription Subscribe(Action<T> callback, bool invoke = true)
        {
            logger.Trace("Subscribe", DebugState, invoke);
            SubscribeInternal(callback, invoke);
            // SubscribeInternal runs without being awaited, so the callback may be registered, and
            // first invoked, only after this method has returned.
            return new Subscription(() => Unsubscribe(callback));
        }

        private async void SubscribeInternal(Action<T> callback, bool invoke)
        {
            if (invoke)
            {
                // With invoke set, the callback is added under stateLock. A stale value then
                // triggers Update, which notifies all callbacks including this one, but only if
                // the refresh succeeds. A fresh value goes to the new callback alone.
                using (await stateLock.Wait())
                {
                    using (await callbacksLock.Wait())
                    {
                        callbacks.Add(callback);
                    }
                    if (IsExpired)
                    {
                        await Update();
                    }
                    else
                    {
                        TryInvoke(callback);
                    }
                }
            }
            else
            {
                using (await callbacksLock.Wait())
                {
                    callbacks.Add(callback);
                }
            }
        }

        private async void Unsubscribe(Action<T> callback)
        {
            logger.Trace("Unsubscribe");
            using (await callbacksLock.Wait())
            {
                // List.Remove drops only the first matching delegate, so a callback subscribed
                // twice needs two unsubscriptions.
                callbacks.Remove(callback);
            }
        }

        private async Task Update()
        {
            logger.Trace("Update", DebugState);
            // A new source is installed before the getter runs, so DebugState reports Updating and
            // Reset can cancel this refresh while it is pending.
            updating = new TaskCompletionSource<T>();
            try
            {
                value = await valueGetter();
                // Returns false when Reset cancelled this refresh meanwhile, in which case expiry
                // and notification are skipped.
                if (updating.TrySetResult(value))
                {
                    IsExpired = false;
                    await TryInvoke();
                }
            }
            catch (OperationCanceledException e)
            {
                logger.Warn(e);
                updating.TrySetCanceled();
            }
            catch (Exception e)
            {
                logger.Error(e);
                updating.TrySetException(e);
            }
        }

        private async Task TryInvoke()
        {
            // Held for the whole loop so a concurrent subscribe or unsubscribe cannot modify the
            // list during foreach.
            using (await callbacksLock.Wait())
            {
                foreach (var callback in callbacks)
                {
                    TryInvoke(callback);
                }
            }
        }

        private void TryInvoke(Action<T> callback)
        {
            // Each callback's exception is caught and logged here, so one failing subscriber does
            // not stop the rest from being notified.
            try
            {
                callback(value);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        public override string ToString()
        {
            return GetType().GetDisplayName() + " { " + DebugState + " " + value.GetDisplayValue() + " }";
        }
    }
}
