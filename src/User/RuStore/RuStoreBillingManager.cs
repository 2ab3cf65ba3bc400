using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Observables;
using ElteVan.Mimicry.Utility.Threading;
using RuStore;
using RuStore.BillingClient;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.User.RuStore
{
    public static class RuStoreBillingManager
    {
        private static readonly Logger Logger = Logger.Create(typeof(RuStoreBillingManager), LogLevel.Trace);
        public static readonly MutableObservable<Product[]> Products = new(Array.Empty<Product>());
        private static readonly List<Purchase> Purchases = new();

        private static string[] ProductIds;

        private static bool IsInitialized;
        private static bool IsProductsRetrieved;
        private static bool IsPurchasesRetrieved;

        public static async Task Init(string[] productIds)
        {
            Logger.Log("Init", "with", productIds.Length, "productIds");
            
            if (IsInitialized == false)
            {
                var config = new RuStoreBillingClientConfig
                {
                    consoleApplicationId = "YOUR_CONSOLE_APPLICATION_ID",
                    deeplinkScheme = "eg-mimicry",
                    allowNativeErrorHandling = true,
                    enableLogs = Debug.isDebugBuild
                };

                IsInitialized = IsPlatformSupported() && RuStoreBillingClientAsync.Init(config);
                ProductIds = productIds;
            }

            if (IsInitialized)
            {
                if (IsProductsRetrieved == false)
                {
                    await RetrieveProducts(false);
                }
                
                if (IsPurchasesRetrieved == false)
                {
                    await RetrievePurchases(false);
                }
            }
        }

        public static async Task<Purchase> PurchaseProduct(string productId, string orderId)
        {
            Logger.Log("PurchaseProduct", productId, orderId);
            
            if (IsInitialized == false)
            {
                throw new RuStoreException(new RuStoreError { name = nameof(PurchaseProduct), description = "RuStore Not Initialized" });
            }

            var isRuStoreInstalled = RuStoreBillingClientAsync.IsRuStoreInstalled();
            RuStoreBillingClientAsync.AllowNativeErrorHandling = isRuStoreInstalled;
            
            Purchase purchase = null;

            if (isRuStoreInstalled)
            {
                try
                {
                    purchase = await RetrievePurchase(productId);
                }
                catch (RuStoreException e) when (e.IsNotAuthorized())
                {
                    throw new OperationCanceledException(e.Message);
                }
            }

            var product = await RetrieveProduct(productId);
            if (product == null)
            {
                throw new RuStoreException(nameof(PurchaseProduct), RuStorePaymentFailureCode.ProductNotFound);
            }

            if (product.productType.HasValue == false)
            {
                throw new RuStoreException(nameof(PurchaseProduct), RuStorePaymentFailureCode.InvalidProductType);
            }
            
            var productType = product.productType.Value;
            
            if (purchase != null)
            {
                Logger.Warn("Found already paid purchase, skip purchasing");
            }
            else
            {
                try
                {
                    var success = await RuStoreBillingClientAsync.PurchaseProduct(productId, orderId);
                    if (orderId != success.orderId)
                    {
                        await PlayFabFunctions.ReplaceRuStorePurchase(orderId, success);
                    }

                    purchase = new Purchase
                    {
                        productId = success.productId,
                        purchaseId = success.purchaseId,
                        invoiceId = success.invoiceId,
                        orderId = success.orderId,
                        subscriptionToken = success.subscriptionToken,
                        productType = productType,
                        purchaseState = productType == Product.ProductType.CONSUMABLE ? Purchase.PurchaseState.PAID : Purchase.PurchaseState.CONFIRMED
                    };
                    Purchases.Add(purchase);
                }
                catch (RuStoreException e) when (e.IsNotAuthorized())
                {
                    throw new OperationCanceledException(e.Message);
                }
                catch (RuStoreException e) when (e.IsAlreadyPaidFailure())
                {
                    try
                    {
                        purchase = await RetrievePurchase(productId);
                    }
                    catch (RuStoreException e2) when (e2.IsNotAuthorized())
                    {
                        throw e;
                    }
                }
            }
            
            if (purchase is { productType: Product.ProductType.CONSUMABLE, purchaseState: Purchase.PurchaseState.PAID })
            {
                await RuStoreBillingClientAsync.ConfirmPurchase(purchase.purchaseId);
                Purchases.Remove(purchase);
            }

            return purchase;
        }

        private static async Task<Product> RetrieveProduct(string productId)
        {
            if (IsProductsRetrieved == false)
            {
                await RetrieveProducts(true);
            }
            
            var products = await Products.GetValue();
            return Array.Find(products, product => product.productId == productId);
        }

        private static async Task RetrieveProducts(bool force)
        {
            Logger.Log("RetrieveProducts", force);
            
            var isAuthorized = force || await IsAuthorized();
            if (isAuthorized)
            {
                var products = await RuStoreBillingClientAsync.GetProducts(ProductIds);
                Products.SetValue(products.ToArray());

                IsProductsRetrieved = true;
            }
        }

        private static async Task<Purchase> RetrievePurchase(string productId)
        {
            if (IsPurchasesRetrieved == false)
            {
                await RetrievePurchases(true);
            }
            
            return Purchases.Find(purchase => purchase.productId == productId);
        }

        private static async Task RetrievePurchases(bool force)
        {
            Logger.Log("RetrievePurchases", force);
            
            var isAuthorized = force || await IsAuthorized();
            if (isAuthorized)
            {
                var purchases = await RuStoreBillingClientAsync.GetPurchases();
                foreach (var purchase in purchases)
                {
                    await HandlePurchase(purchase);
                }
                
                IsPurchasesRetrieved = true;
            }
        }

        private static async Task HandlePurchase(Purchase purchase)
        {
            Logger.Log("HandlePurchase", purchase.productId, purchase.purchaseState);

            switch (purchase.purchaseState)
            {
                case Purchase.PurchaseState.CREATED:
                    await RuStoreBillingClientAsync.DeletePurchase(purchase.purchaseId);
                    break;
                case Purchase.PurchaseState.PAID:
                    Purchases.Add(purchase);
                    break;
                case Purchase.PurchaseState.CONFIRMED:
                    Purchases.Add(purchase);
                    break;
                case Purchase.PurchaseState.INVOICE_CREATED:
                case Purchase.PurchaseState.CANCELLED:
                case Purchase.PurchaseState.CONSUMED:
                case Purchase.PurchaseState.CLOSED:
                case Purchase.PurchaseState.PAUSED:
                case Purchase.PurchaseState.TERMINATED:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static async Task<bool> IsAuthorized()
        {
            if (RuStoreBillingClientAsync.IsRuStoreInstalled())
            {
                try
                {
                    await RuStoreBillingClientAsync.CheckPurchasesAvailability();
                    Logger.Log("IsAuthorized", true);
                    return true;
                }
                catch (Exception e)
                {
                    Logger.Log("IsAuthorized", false, e.Message);
                }
            }
            else
            {
                Logger.Log("IsAuthorized", false, "RuStoreNotInstalled");
            }
            return false;
        }
        
        private static bool IsPlatformSupported()
        {
#if RUSTORE_STANDALONE
            return true;
#else
            return false;
#endif
        }

        public static bool IsAvailable()
        {
            return IsInitialized;
        }
    }
}
