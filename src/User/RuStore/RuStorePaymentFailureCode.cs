/*
 * Payment failure codes; the unnumbered members continue from 40010, giving 40011 and 40012.
 */
namespace ElteVan.Mimicry.User.RuStore
{
	public enum RuStorePaymentFailureCode
	{
		Unknown = 0,
		ProductNotFound = 40005,
		InvalidProductType = 40007,
		ConsumableAlreadyPaid = 40010,
		NonConsumableAlreadyConfirmed,
		SubscriptionAlreadyConfirmed
	}
}
