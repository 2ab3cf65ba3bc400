/*
 * Turns Unity IAP's IStoreListener callbacks into Tasks through Promise objects. Initialize
 * resolves when OnInitialized arrives or rejects on OnInitializeFailed. PurchaseProduct allows one
 * purchase at a time, tracked by pendingProduct, and its task ends in ProcessPurchase or
 * OnPurchaseFailed when the product id matches. Every purchase is reported to the store as
 * Complete.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Threading;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace ElteVan.Mimicry.Shop
{
    /// <summary>
    /// Task-based wrapper over the Unity IAP store listener. Purchases that arrive without a pending
    /// PurchaseProduct call (deferred or restored ones) are reported through onPurchaseSucceed.
    /// </summary>
    public class BillingManager : IStoreListener
    {
        private static readonly Logger logger = Logger.Create<BillingManager>();

        /// <summary>
        /// Raised on every OnInitialized, also when it comes without an Initialize call.
        /// </summary>
        public readonly UnityEvent<Product[]> onInitialized = new UnityEvent<Product[]>();
        public readonly UnityEvent<Product> onPurchaseSucceed = new UnityEvent<Product>();

        private IStoreController controller;
        private IExtensionProvider extensions;
        private Promise<Product[]> initializePromise;
        private Promise<PurchaseProcessingResult> purchasePromise;
        private Product pendingProduct;

        public Task<Product[]> Initialize(ProductDefinition[] definitions)
        {
            initializePromise = new Promise<Product[]>();
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProducts(definitions);
            UnityPurchasing.Initialize(this, builder);
            return initializePromise.Task;
        }

        public Task<PurchaseProcessingResult> PurchaseProduct(Product product)
        {
            // controller stays null until OnInitialized, so buying before initialization throws
            // here rather than returning a faulted task.
            if (controller == null || product == null)
            {
                throw new BillingPurchaseException(PurchaseFailureReason.PurchasingUnavailable);
            }

            if (pendingProduct != null)
            {
                throw new BillingPurchaseException(PurchaseFailureReason.ExistingPurchasePending);
            }

            // pendingProduct and the promise are set before InitiatePurchase, so a result reported
            // during that call already finds them.
            pendingProduct = product;
            purchasePromise = new Promise<PurchaseProcessingResult>();
            controller.InitiatePurchase(product);
            return purchasePromise.Task;
        }

        /// <summary>
        /// Apple restores on request; the other stores restore by themselves on initialization.
        /// </summary>
        public Task<bool> RestorePurchases()
        {
            if (extensions == null)
            {
                return Task.FromResult(false);
            }

            // Other platforms report true immediately without contacting the store.
            if (Singleton<GameManager>.Instance.Platform != Platform.IOS)
            {
                return Task.FromResult(true);
            }

            var promise = new Promise<bool>();
            // RestoreTransactions resolves the task with its bool; the restored products
            // themselves come through ProcessPurchase and, with no pending purchase, reach
            // onPurchaseSucceed.
            extensions.GetExtension<IAppleExtensions>().RestoreTransactions(promise.Resolve);
            return promise.Task;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;
            var products = controller.products.all;
            // The null check covers OnInitialized arriving without Initialize, and TryResolve
            // ignores a second call.
            initializePromise?.TryResolve(products);
            onInitialized.Invoke(products);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            logger.Warn("OnInitializeFailed", error);
            initializePromise?.TryReject(new InvalidOperationException(error.ToString()));
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent)
        {
            var product = purchaseEvent.purchasedProduct;
            // Matching is by definition id, not by Product instance: a pending purchase of product
            // A is finished by any reported purchase with A's id, while any other id goes to
            // onPurchaseSucceed.
            if (pendingProduct != null && product.definition.id == pendingProduct.definition.id)
            {
                pendingProduct = null;
                purchasePromise.TryResolve(PurchaseProcessingResult.Complete);
            }
            else
            {
                onPurchaseSucceed.Invoke(product);
            }

            // Complete is returned in both branches, so the store considers the purchase finished
            // as soon as this returns.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            logger.Warn("OnPurchaseFailed", product.definition.id, failureReason);
            // A failure for any other product is only logged; the pending purchase keeps waiting.
            if (pendingProduct != null && product.definition.id == pendingProduct.definition.id)
            {
                pendingProduct = null;
                purchasePromise.TryReject(new BillingPurchaseException(failureReason));
            }
        }
    }
}
