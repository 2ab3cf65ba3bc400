/*
 * Shows prices for a fixed set of coin-shop cells in one category and wires their buy buttons to a
 * confirm-then-purchase flow. On enable, prices reset to a placeholder and a subscription to the
 * user's game items calls InitRows whenever the item list arrives. InitRows drops earlier button
 * handlers, matches cells to items by name and rebinds each button. A purchase asks for
 * confirmation only for virtual-currency prices, then calls the two-argument PurchaseItem
 * overload. Button handlers are kept in their own collection, cleared on each refresh and on
 * disable, apart from the base subscriptions.
 */
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Services;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Logging;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus
{
    public class CoinsShopCategoryMenu : BaseMenu
    {
        [SerializeField]
        private ShopCategoryInfo category;
        [SerializeField]
        private CoinsShopCell[] cells;
        [SerializeField]
        private PurchaseConfirmation confirmation;

        private void OnEnable()
        {
            logger.Log("OnEnable", category.name);

            // Placeholder until InitRows writes a real price; cells that never match an item keep
            // it.
            foreach (var c in cells)
                c.priceText.text = "...";

            subscriptions
                .Add(UserService.GameItems.Subscribe(InitRows));
        }

        private void InitRows(GameItem[] allItems)
        {
            logger.Trace("InitRows", category.name);
            // InitRows runs again whenever GameItems emits, so without this each refresh would
            // stack another click handler on every buy button.
            cellSubscriptions.UnsubscribeAll();

            // Keyed by item name so cells can look up their item; ToDictionary throws if two items
            // in the category share a name.
            var items = allItems
                .Where(item => item.info.category == category)
                .ToDictionary(item => item.info.name);
            foreach (var cell in cells)
            {
                var itemName = cell.info.name;
                // A cell with no item, no catalog entry or no price is logged and skipped, so it
                // keeps the placeholder and gets no click handler.
                if (!items.TryGetValue(itemName, out var item))
                {
                    logger.Error("Can't find game item for", itemName);
                    continue;
                }

                if (item.catalogItem == null)
                {
                    logger.Error("Can't find catalog item for", itemName);
                    continue;
                }

                if (item.price == null)
                {
                    logger.Error("Can't find price for", itemName);
                    continue;
                }

                cell.priceText.text = item.LocalizedPriceString;

                cellSubscriptions.Add(cell.buyButton.onClick.Subscribe(() => PurchaseItem(item)));
            }
        }

        private async Task PurchaseItem(GameItem item)
        {
            logger.Trace("PurchaseItem", item.info.name);
            if (await ConfirmPurchase(item))
                PurchaseItem(item, null);
        }

        private async Task<bool> ConfirmPurchase(GameItem item)
        {
            // Prices in a non-virtual currency return true at once, so only virtual-currency
            // purchases show the confirmation popup.
            if (!item.price.currency.isVirtual)
                return true;

            confirmation.itemIconImage.sprite = item.info.shopIcon;
            confirmation.yesButtonText.text = item.price.amount.ToString();
            confirmation.yesButtonIconImage.sprite = item.price.currency.icon;
            confirmation.premiumImage.enabled = item.IsPremiumRequired;

            // The shop manager picks which bundled currency to display, and its code indexes the
            // bundle to get the coin count shown in the popup.
            var supportedCoin = SceneSingleton<ShopManager>.Instance.GetSupportedCoin(item.catalogItem.Bundle.BundledVirtualCurrencies);
            var bundledCoins = item.catalogItem.Bundle.BundledVirtualCurrencies[supportedCoin.code];
            confirmation.coinCountText.text = bundledCoins.ToString();
            confirmation.coinIconImage.sprite = supportedCoin.icon;

            return await confirmation.Confirm();
        }

        protected override async Task OnInsufficientFunds(CurrencyInfo currency)
        {
            // If the player accepts, the route is replaced with the coins menu at that currency's
            // tab, for example "/coins#" followed by coinsShopTab.
            if (await InsufficientFundsConfirmation.Confirm(currency.notEnoughTitle, currency.notEnoughDescription))
                router.Replace("/coins#" + currency.coinsShopTab);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            cellSubscriptions.UnsubscribeAll();
        }

        private readonly Subscriptions cellSubscriptions = new Subscriptions();
    }
}
