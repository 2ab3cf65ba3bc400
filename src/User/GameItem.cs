using System.Globalization;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.User.Settings;
using PlayFab.ClientModels;
using UnityEngine.Purchasing;

namespace ElteVan.Mimicry.User
{
    /// <summary>
    /// One shop item as the player sees it: the item's asset joined with its catalog and store
    /// entries, its price, the owned inventory instance and the store products that sell it.
    /// </summary>
    public class GameItem
    {
        public readonly ShopItemInfo info;
        public readonly CatalogItem catalogItem;
        public readonly StoreItem storeItem;
        public readonly GameItemPrice price;
        public readonly ItemInstance inventoryItem;
        public readonly Product product;
        public readonly global::RuStore.BillingClient.Product ruStoreProduct;
        public readonly MembershipModel membership;

        public GameItem(
            ShopItemInfo info,
            CatalogItem catalogItem,
            StoreItem storeItem,
            GameItemPrice price,
            ItemInstance inventoryItem,
            Product product,
            global::RuStore.BillingClient.Product ruStoreProduct,
            MembershipModel membership)
        {
            this.info = info;
            this.catalogItem = catalogItem;
            this.storeItem = storeItem;
            this.price = price;
            this.inventoryItem = inventoryItem;
            this.product = product;
            this.ruStoreProduct = ruStoreProduct;
            this.membership = membership;
        }

        /// <summary>
        /// ISO code of the real-money currency the stores sell it in, e.g. "RUB"; null when no store
        /// product sells it.
        /// </summary>
        public string Currency => ruStoreProduct?.currency ?? product?.metadata.isoCurrencyCode;

        /// <summary>
        /// Virtual prices read as the amount; real-money prices as the store's text, else as the
        /// amount in US cents ("RM").
        /// </summary>
        public string LocalizedPriceString
        {
            get
            {
                if (price == null)
                {
                    return string.Empty;
                }

                if (price.currency.isVirtual)
                {
                    return price.amount.ToString();
                }

                return product?.metadata.localizedPriceString
                       ?? "$" + (price.amount / 100m).ToString("0.00", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Premium prices can only be paid with an active premium membership.
        /// </summary>
        public bool IsPremiumRequired => price?.storeId == "Premium";

        public bool IsNew => info.@new && info.visible && !SettingsManager.Instance.IsSelectedNewItem(info.name);

        public bool AvailableForPurchase => price != null && inventoryItem == null;
    }
}
