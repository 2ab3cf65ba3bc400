/*
 * Turns the callback-based RuStore billing client singleton into awaitable Tasks. Each async
 * method creates a promise object and passes its reject and resolve handlers to the SDK call as
 * the failure and success callbacks. It then returns the promise's task, so the caller awaits
 * whichever callback fires. Init, AllowNativeErrorHandling and IsRuStoreInstalled pass straight
 * through to the singleton with no promise.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RuStore;
using RuStore.BillingClient;

namespace ElteVan.Mimicry.User.RuStore
{
	public static class RuStoreBillingClientAsync
	{
		public static bool Init(RuStoreBillingClientConfig config)
		{
			return RuStoreBillingClient.Instance.Init(config);
		}

		public static bool AllowNativeErrorHandling
		{
			get { return  RuStoreBillingClient.Instance.AllowNativeErrorHandling; }
			set { RuStoreBillingClient.Instance.AllowNativeErrorHandling = value; }
		}

		public static bool IsRuStoreInstalled()
		{
			return RuStoreBillingClient.Instance.IsRuStoreInstalled();
		}

		/// <summary>
		/// The task completes with the SDK's availability result, or faults with the error it
		/// reports.
		/// </summary>
		public static Task<bool> CheckPurchasesAvailability()
		{
			var promise = new RuStoreFeatureAvailabilityPromise();
			RuStoreBillingClient.Instance.CheckPurchasesAvailability(
				error =>
				{
					promise.TryReject(error);
				},
				result =>
				{
					promise.TryResolve(result);
				});

			return promise.Task;
		}

		public static Task<List<Purchase>> GetPurchases()
		{
			var promise = new RuStorePromise<List<Purchase>>();
			RuStoreBillingClient.Instance.GetPurchases(promise.Reject, promise.Resolve);
			return promise.Task;
		}

		public static Task<List<Product>> GetProducts(string[] productIds)
		{
			var promise = new RuStorePromise<List<Product>>();
			RuStoreBillingClient.Instance.GetProducts(productIds, promise.Reject, promise.Resolve);
			return promise.Task;
		}

		/// <summary>
		/// The literal 1 and the fixed payload string are passed to the SDK unchanged on every
		/// call; productId and orderId are forwarded as given.
		/// </summary>
		public static Task<PaymentSuccess> PurchaseProduct(string productId, string orderId)
		{
			var promise = new RuStorePurchasePromise();
			RuStoreBillingClient.Instance.PurchaseProduct(productId, orderId, 1, "test-payload", promise.Reject, promise.Resolve);
			return promise.Task;
		}

		/// <summary>
		/// Uses the non-generic promise because confirming a purchase returns no value, only
		/// success or failure.
		/// </summary>
		public static Task ConfirmPurchase(string purchaseId)
		{
			var promise = new RuStorePromise();
			RuStoreBillingClient.Instance.ConfirmPurchase(purchaseId, promise.Reject, promise.Resolve);
			return promise.Task;
		}

		public static Task DeletePurchase(string purchaseId)
		{
			var promise = new RuStorePromise();
			RuStoreBillingClient.Instance.DeletePurchase(purchaseId, promise.Reject, promise.Resolve);
			return promise.Task;
		}
	}
}
