// Stand-in for the RuStore billing client (plain stand-in: the RuStore app is not installed, so every
// billing call fails and nothing is ever paid).
using System;
using System.Collections.Generic;

namespace RuStore.BillingClient
{
    public class RuStoreBillingClientConfig
    {
        public string consoleApplicationId;
        public string deeplinkScheme;
        public bool allowNativeErrorHandling;
        public bool enableLogs;
    }

    public class RuStoreBillingClient
    {
        public static RuStoreBillingClient Instance { get; } = new RuStoreBillingClient();

        public bool AllowNativeErrorHandling { get; set; }

        /// <summary>
        /// Only allowNativeErrorHandling is kept; the application id, deeplink scheme and log flag
        /// are ignored, and true is returned without any setup the real client would do.
        /// </summary>
        public bool Init(RuStoreBillingClientConfig config)
        {
            AllowNativeErrorHandling = config.allowNativeErrorHandling;
            return true;
        }

        /// <summary>
        /// Always false in this stub, whereas the real client checks the device for the RuStore
        /// app.
        /// </summary>
        public bool IsRuStoreInstalled() => false;

        public void CheckPurchasesAvailability(Action<RuStoreError> onFailure, Action<FeatureAvailabilityResult> onSuccess)
            => onSuccess(new FeatureAvailabilityResult { isAvailable = false, cause = RuStoreApp.NotInstalled });

        public void GetProducts(string[] productIds, Action<RuStoreError> onFailure, Action<List<Product>> onSuccess) => onFailure(RuStoreApp.NotInstalled);

        public void GetPurchases(Action<RuStoreError> onFailure, Action<List<Purchase>> onSuccess) => onFailure(RuStoreApp.NotInstalled);

        public void PurchaseProduct(string productId, string orderId, int quantity, string developerPayload, Action<RuStoreError> onFailure, Action<PaymentResult> onSuccess)
            => onFailure(RuStoreApp.NotInstalled);

        public void ConfirmPurchase(string purchaseId, Action<RuStoreError> onFailure, Action onSuccess) => onFailure(RuStoreApp.NotInstalled);

        public void DeletePurchase(string purchaseId, Action<RuStoreError> onFailure, Action onSuccess) => onFailure(RuStoreApp.NotInstalled);
    }

    public class Product
    {
        public enum ProductType
        {
            NON_CONSUMABLE,
            CONSUMABLE,
            SUBSCRIPTION
        }

        public string productId;
        public ProductType? productType;
        public int? price;
        public string currency;
    }

    public class Purchase
    {
        public enum PurchaseState
        {
            CREATED,
            INVOICE_CREATED,
            CONFIRMED,
            PAID,
            CANCELLED,
            CONSUMED,
            CLOSED,
            PAUSED,
            TERMINATED
        }

        public string productId;
        public string purchaseId;
        public string invoiceId;
        public string orderId;
        public string subscriptionToken;
        public Product.ProductType? productType;
        public PurchaseState? purchaseState;
    }

    public abstract class PaymentResult
    {
    }

    public class PaymentSuccess : PaymentResult
    {
        public string orderId;
        public string purchaseId;
        public string productId;
        public string invoiceId;
        public string subscriptionToken;
    }

    public class PaymentCancelled : PaymentResult
    {
    }

    public class PaymentFailure : PaymentResult
    {
        public int? errorCode;
    }

    public class InvalidPaymentState : PaymentResult
    {
    }
}
