/*
 * Runs a purchase through a non-store payment provider. It opens a PlayFab order, picks the
 * payment option in the item's currency, then either opens a confirmation web page or hands off to
 * RuStore billing. It then polls the order status with exponential backoff. If the status is still
 * pending after the foreground attempts, polling goes on in a background task that raises
 * onPurchaseSucceed on success, while the caller gets Pending.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.User.RuStore;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using PlayFab.ClientModels;
using RuStore.BillingClient;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.User.CustomPurchases
{
	public class CustomPurchasesManager
	{
		/// <summary>
		/// Delays are in milliseconds: each wait doubles from 1 s up to the 15 s cap.
		/// </summary>
		private const double Second = 1000;
		private const double MinDelay = 1000;
		private const double MaxDelay = 15000;
		/// <summary>
		/// Attempts 0 to 3 run within the caller's await, and the background loop continues
		/// counting from 4.
		/// </summary>
		private const int MaxForegroundAttemptCount = 4;
		private const int MaxBackgroundAttemptCount = 59;
		
		public readonly UnityEvent<CustomPurchaseSucceed> onPurchaseSucceed = new ();
		
		private readonly Logger logger = Logger.Create<CustomPurchasesManager>(LogLevel.Trace);
		
		public async Task<PurchaseProcessingResult> PurchaseItem(GameItem item) {
			logger.Trace(nameof(PurchaseItem), item.catalogItem.ItemId);
			var startPurchase = await PlayFabFunctions.StartCustomPurchase(item.catalogItem.ItemId);
			// A missing order id or no option in the item's currency both fail as
			// PurchasingUnavailable.
			if (startPurchase.orderId == null) {
				throw new Shop.BillingPurchaseException(PurchaseFailureReason.PurchasingUnavailable);
			}
			var paymentOption = startPurchase.paymentOptions
				.FirstOrDefault(option => option.currency == item.Currency);
			if (paymentOption == null) {
				throw new Shop.BillingPurchaseException(PurchaseFailureReason.PurchasingUnavailable);
			}
			var purchase = await PlayFabFunctions.PayForCustomPurchase(
				startPurchase.orderId,
				paymentOption.providerName,
				paymentOption.currency);
			var url = purchase.purchaseConfirmationPageURL;
			if (!string.IsNullOrEmpty(url)) {
				Application.OpenURL(url);
			} else if (paymentOption.providerName == PaymentProvider.RuStore) {
				var ruStorePurchase = await RuStoreBillingManager.PurchaseProduct(item.catalogItem.ItemId, startPurchase.orderId);
				startPurchase.orderId = ruStorePurchase.orderId; // order id may be updated by RuStore purchase
			} else {
				throw new Shop.BillingPurchaseException(PurchaseFailureReason.PurchasingUnavailable);
			}
			// Foreground waits are 1, 2, 4 and 8 s, about 15 s in total, before Pending is
			// returned.
			var firstPurchaseProcessingResult = await WaitForConfirmation(
				startPurchase.orderId,
				attemptCount: 0,
				maxAttemptCount: MaxForegroundAttemptCount);
			if (firstPurchaseProcessingResult == PurchaseProcessingResult.Pending) {
				// use a background task to wait the result
				// otherwise purchase will be reverted if the task ends earlier than result is determined
				#pragma warning disable CS4014
				WaitForConfirmation(
					startPurchase.orderId,
					attemptCount: MaxForegroundAttemptCount,
					maxAttemptCount: MaxBackgroundAttemptCount + 4
				).ContinueWith(task => {
					if (task.Status == TaskStatus.RanToCompletion) {
						if (task.Result == PurchaseProcessingResult.Complete) {
							onPurchaseSucceed.Invoke(new CustomPurchaseSucceed(item));
						} else {
							logger.Warn(nameof(PurchaseItem), task.Result);
						}
					} else {
						// A thrown OperationCanceledException leaves the task Canceled with no
						// exception, so failed statuses log as the task status; other errors log
						// their base exception.
						logger.Error(nameof(PurchaseItem), (object) task.Exception?.GetBaseException() ?? task.Status);
					}
				}, TaskScheduler.FromCurrentSynchronizationContext()).DontWait();
			}
			return firstPurchaseProcessingResult;
		}
		
		private async Task<PurchaseProcessingResult> WaitForConfirmation(string orderId, int attemptCount, int maxAttemptCount) {
			while (attemptCount < maxAttemptCount) {
				// With attemptCount 2, the wait is 1000 * 2^2 = 4000 ms; from attempt 4 onward it
				// is capped at 15000 ms.
				var exponentialDelay = Math.Min(Second * Math.Pow(2, attemptCount), MaxDelay);
				logger.Trace(nameof(WaitForConfirmation), "wait before attempt", exponentialDelay / Second, "s");
				await Task.Delay((int) exponentialDelay);
				++attemptCount;
				var status = await GetCustomPurchaseStatusOrDefault(orderId);
				logger.Trace(nameof(WaitForConfirmation), "attempt", attemptCount, "status", status);
				switch (status) {
					case TransactionStatus.Succeeded:
						return PurchaseProcessingResult.Complete;
					case TransactionStatus.Init: // still hanging
						break;
					// Any status other than Succeeded or Init stops waiting with an exception
					// named after that status.
					default:
						throw new OperationCanceledException(status.ToString());
				}
			}
			return PurchaseProcessingResult.Pending;
		}
		
		private async Task<TransactionStatus> GetCustomPurchaseStatusOrDefault(string orderId) {
			try {
				return await PlayFabFunctions.GetCustomPurchaseStatus(orderId);
			} catch (ConnectionErrorException e) {
				// Connection errors count as Init, so polling goes on instead of failing the
				// purchase; other exceptions propagate.
				logger.Error(e); // but continue in order to leave use a chance to purchase
				return TransactionStatus.Init;
			}
		}
	}
	
	public static class PaymentProvider
	{
		public const string GooglePlay = "Google Play";
		public const string AppleStore = "iTunes";
		public const string AppleStoreSandbox = "iTunes Sandbox";
		public const string Steam = "Steam";
		
		// custom providers
		public const string Qiwi = "Qiwi";
		public const string YooMoney = "YooMoney";
		public const string RoboKassa = "RoboKassa";
		public const string RuStore = "RuStore";
		
		/// <summary>
		/// Any name that isn't one of the four store providers counts as custom, including unknown
		/// names and null.
		/// </summary>
		public static bool IsCustom(string provider) {
			return !(
				   provider == GooglePlay
				|| provider == AppleStore
				|| provider == AppleStoreSandbox
				|| provider == Steam
			);
		}
	}
	
	public class CustomPurchaseSucceed: Utility.Events.IEvent
	{
		public readonly GameItem item;
				
		public CustomPurchaseSucceed(GameItem item) {
			this.item = item;
		}
	}
}
