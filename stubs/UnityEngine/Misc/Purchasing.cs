// Stand-in for Unity In-App Purchasing (plain stand-in: the store initializes with the products it is
// given, none holding a receipt, and every purchase answers unpaid: OnPurchaseFailed with
// PaymentDeclined).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; set; }
        public string isoCurrencyCode { get; set; } = string.Empty;
        public string localizedPriceString { get; set; } = string.Empty;
    }

    public class Product
    {
        public Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        /// <summary>
        /// Stays at a zero price with empty currency strings. The real store fills it from the
        /// platform's product data.
        /// </summary>
        public ProductMetadata metadata { get; } = new();
        /// <summary>
        /// Always true in this stub, while the real value depends on what the store returned for
        /// the product.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt => receipt != null;
        public string receipt { get; set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(System.Action<bool> callback);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);

        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);

        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new();

        /// <summary>
        /// The modules are ignored and a bare builder is returned.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new();

        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
        {
            Products.AddRange(products);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.Products.Select(d => new Product(d)).ToArray());
            // Calls back at once, inside Initialize, while Unity IAP reports initialization later,
            // after contacting the store.
            listener.OnInitialized(store, store);
        }

        private sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public Store(IStoreListener listener, Product[] products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product) => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);

            public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

            // Nothing was ever bought, so a restore finds nothing and succeeds.
            public void RestoreTransactions(System.Action<bool> callback) => callback(true);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // Only imported by src/; receipts are validated by the game's own classes.
    public interface IPurchaseReceipt
    {
        string productID { get; }
    }
}
