/*
 * Bus event carrying a product id and the Unity IAP Product for a completed real-money purchase.
 */
using ElteVan.Mimicry.Utility.Events;
using UnityEngine.Purchasing;

namespace ElteVan.Mimicry.Shop.Events
{
	public class PurchaseRealMoneySucceed : IEvent
	{
		public readonly string productId;
		public readonly Product product;

		public PurchaseRealMoneySucceed(string productId, Product product)
		{
			this.productId = productId;
			this.product = product;
		}
	}
}
