/*
 * Derives an observable by applying a mapper, either synchronous or async, to another observable's
 * value. The result is a MediatorObservable with the source as its only trigger. It re-reads the
 * source and re-runs the mapper whenever its cache is refilled after a source change, an expiry or
 * a reset.
 */
using System;
using System.Threading.Tasks;

namespace ElteVan.Mimicry.Utility.Observables
{
    public static class MediatorObservableExtension
    {
        public static IObservable<TOut> Map<TIn, TOut>(this IObservable<TIn> observable, Func<TIn, TOut> mapper)
        {
            async Task<TOut> Getter()
            {
                return mapper(await observable.GetValue());
            }

            return new MediatorObservable<TOut>(Getter, observable);
        }

        public static IObservable<TOut> Map<TIn, TOut>(this IObservable<TIn> observable,
            Func<TIn, Task<TOut>> mapper)
        {
            async Task<TOut> Getter()
            {
                return await mapper(await observable.GetValue());
            }

            return new MediatorObservable<TOut>(Getter, observable);
        }
    }
}
