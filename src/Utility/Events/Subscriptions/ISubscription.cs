/*
 * Handle returned by IObservable.Subscribe; call Unsubscribe to end that subscription.
 */
namespace ElteVan.Mimicry.Utility.Events.Subscriptions
{
	public interface ISubscription
	{
		void Unsubscribe();
	}
}
