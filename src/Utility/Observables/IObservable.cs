/*
 * Subscribe takes a callback and an invoke flag defaulting to true, and returns an ISubscription.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.Utility.Observables
{
	public interface IObservable
	{
		ISubscription Subscribe(Action callback, bool invoke = true);
	}
}
