/*
 * Bus event carrying the name of a purchased product.
 */
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Observables;

namespace ElteVan.Mimicry.Shop.Events
{
	public class PurchaseSucceed : IEvent
	{
		public readonly string productName;

		public PurchaseSucceed(string productName)
		{
			this.productName = productName;
		}
	}
}
