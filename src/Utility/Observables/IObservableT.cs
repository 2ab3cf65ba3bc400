using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.Utility.Observables
{
    /// <summary>
    /// An observable that also carries its current value.
    /// </summary>
    public interface IObservable<T> : IObservable
    {
        Task<T> GetValue();

        ISubscription Subscribe(Action<T> callback, bool invoke = true);
    }
}
