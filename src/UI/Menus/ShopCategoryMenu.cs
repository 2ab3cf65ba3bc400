/*
 * Fills one shop category's scrolling list with item cells and keeps track of which cell is
 * selected. After the first Start, each enable subscribes to the season cursor and the game item
 * list, and every item list update runs InitRows. InitRows filters items through IsVisible, reuses
 * pooled rows from GetFreeRow before instantiating new ones, fills cells with InitCell and frees
 * the unused rows at the end. A selection survives a rebuild by matching item info, and both
 * restored and user selections are broadcast as GameItemSelected. Per-cell handlers live in their
 * own subscription set so a rebuild can drop them without touching the menu's other subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Seasons.Premium;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    /// <summary>
    /// The ScrollRect lets a restored selection be scrolled into view, and the ToggleGroup is
    /// assigned to every cell so that switching one cell on turns the previous one off.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    [RequireComponent(typeof(ToggleGroup))]
    public class ShopCategoryMenu : BaseMenu
    {
        /// <summary>
        /// IsVisible keeps only items whose info.category is this exact reference; its name also
        /// labels the trace output.
        /// </summary>
        [SerializeField]
        private ShopCategoryInfo category;

        [SerializeField]
        private GameObject itemRowsContainer;

        [SerializeField]
        private ShopItemRow itemRowPrefab;

        [SerializeField]
        protected GameObject loading;
        
        /// <summary>
        /// Cleared at the start of every InitRows, because cells are reused for other items and
        /// must not keep handlers from the previous pass.
        /// </summary>
        private readonly Subscriptions cellSubscriptions = new Subscriptions();
        /// <summary>
        /// Pool of every row instantiated so far; it never shrinks, and during a pass only the
        /// first usedRowCount rows are in use.
        /// </summary>
        private readonly List<ShopItemRow> rows = new List<ShopItemRow>();
        
        private ScrollRect scroll;
        protected ToggleGroup toggleGroup;

        /// <summary>
        /// Count of pooled rows handed out in the current InitRows pass; reset to 0 before filling
        /// so the pool is reused from the front.
        /// </summary>
        private int usedRowCount;
        private ShopItemCell selectedCell;
        /// <summary>
        /// Unity runs OnEnable before Start on the first activation, so this flag skips that first
        /// OnEnable and lets Start do the setup, preventing the subscriptions from being added
        /// twice.
        /// </summary>
        private bool started;

        /// <summary>
        /// Latest index from the season cursor; IsVisible compares each item's visibleFromSeason
        /// against it.
        /// </summary>
        private int seasonIndex;
        
        protected override void Awake()
        {
            base.Awake();
            scroll = GetComponent<ScrollRect>();
            toggleGroup = GetComponent<ToggleGroup>();
            // Removes whatever sits under the container in the scene, so the only rows there are
            // the ones GetFreeRow creates and tracks in rows.
            if (itemRowsContainer)
                itemRowsContainer.DestroyChildren();
        }

        private void OnEnable()
        {
            if (started)
                OnStartedEnable();
        }

        private void Start()
        {
            started = true;
            OnStartedEnable();
        }

        /// <summary>
        /// The loading indicator stays on until InitRows finishes. The season cursor subscription
        /// comes first in the chain because IsVisible reads seasonIndex while filtering.
        /// </summary>
        protected virtual void OnStartedEnable()
        {
            loading.SetActive(true);

            subscriptions
                .Add(UserService.SeasonCursor.Subscribe(e => seasonIndex = e.index, true))
                .Add(UserService.GameItems.Subscribe(InitRows, true));
        }

        /// <summary>
        /// Rebuilds every cell from the full item list, reusing rows and cells in order, and
        /// restores the earlier selection when the same item info is still visible.
        /// </summary>
        private void InitRows(GameItem[] allItems)
        {
            logger.Trace("InitRows", category.name);
            var items = allItems.Where(IsVisible).ToArray();
            logger.Trace("InitRows", category.name, items.Length, "items");

            // The item info is remembered instead of the cell, because cells are about to be
            // reassigned. The old toggle is switched off without notification, so OnCellSelect
            // does not fire a deselect event mid-rebuild.
            var selectedItem = selectedCell ? selectedCell.item.info : null;
            if (selectedCell)
                selectedCell.toggle.SetIsOnWithoutNotify(false);
            selectedCell = null;

            cellSubscriptions.UnsubscribeAll();
            usedRowCount = 0;
            // A row is taken even when no item passes, so at least one row always stays in use
            // after a pass.
            var row = GetFreeRow();
            foreach (var item in items)
            {
                // When the current row has no free cell, the next pooled or new row is taken, and
                // its first free cell is used.
                if (!row.TryGetFreeCell(out var cell))
                {
                    row = GetFreeRow();
                    row.TryGetFreeCell(out cell);
                }

                InitCell(cell, item);

                // Compares info references; the first visible item with the remembered info
                // becomes the selection again.
                if (item.info == selectedItem) 
                    selectedCell = cell;

                cellSubscriptions.Add(cell.OnSelect(OnCellSelect));
            }

            // Rows that the previous pass used but this one did not are emptied; e.g. 4 rows
            // before and 2 now frees rows[2] and rows[3].
            for (var i = usedRowCount; i < rows.Count; i++)
                rows[i].FreeCells();

            // A restored selection is switched on silently and then announced with selected =
            // true, so listeners show it again even though no toggle event fired.
            if (selectedCell)
            {
                logger.Log("InitRows", "Select cell", selectedCell.item.info.name);
                selectedCell.toggle.SetIsOnWithoutNotify(true);
                SetSelectedNewItem(selectedCell);
                EventBus.Dispatch(new GameItemSelected(selectedCell.item, true));
                scroll.ScrollTo(itemRowsContainer, selectedCell.gameObject);
            }

            loading.SetActive(false);
        }

        /// <summary>
        /// Returns the next pooled row after freeing its cells, or instantiates a new row under the
        /// container once the pool is exhausted; either way usedRowCount grows by one.
        /// </summary>
        private ShopItemRow GetFreeRow()
        {
            if (usedRowCount < rows.Count)
            {
                var row = rows[usedRowCount];
                row.FreeCells();
                usedRowCount++;
                return row;
            }
            else
            {
                var row = Instantiate(itemRowPrefab, itemRowsContainer.transform);
                rows.Add(row);
                usedRowCount++;
                return row;
            }
        }

        /// <summary>
        /// Each optional widget (name, description, premium and buy-success images) is
        /// null-checked, so row prefabs may omit them.
        /// </summary>
        private void InitCell(ShopItemCell cell, GameItem item) 
        {
            cell.item = item;
            cell.iconImage.sprite = item.info.shopIcon;
            cell.backgroundImage.color = item.info.shopColor;
            cell.toggle.group = toggleGroup;
            cell.newImage.enabled = item.IsNew;

            if (cell.nameText)
                cell.nameText.Term = item.info.ShopNameTerm;

            if (cell.descriptionText)
                cell.descriptionText.Term = item.info.ShopDescriptionTerm;

            if (cell.premiumImage)
                cell.premiumImage.enabled = item.IsPremiumRequired;

            // Items that can be bought show price text and currency icon. Otherwise both are
            // hidden, and when the cell has a buy-success image it replaces the background.
            if (item.AvailableForPurchase)
            {
                var price = item.price;
                cell.priceText.text = item.LocalizedPriceString;
                cell.priceText.color = price.currency.textColor;
                cell.priceText.enabled = true;
                cell.coinImage.sprite = price.currency.icon;
                // Relies on Unity's object-to-bool conversion, so the coin image is shown only
                // when the currency has an icon.
                cell.coinImage.enabled = price.currency.icon;
                if (cell.buySuccessImage)
                {
                    cell.backgroundImage.enabled = true;
                    cell.buySuccessImage.enabled = false;
                }
            }
            else
            {
                cell.priceText.enabled = false;
                cell.coinImage.enabled = false;
                if (cell.buySuccessImage)
                {
                    cell.backgroundImage.enabled = false;
                    cell.buySuccessImage.enabled = true;
                }
            }
        }

        /// <summary>
        /// An item is hidden when its category differs, when it is marked invisible unless owned
        /// and not a membership, or when its season has not started unless owned. For example,
        /// visibleFromSeason 3 with seasonIndex 2 hides an unowned item but shows an owned one.
        /// Items that have no catalog entry, that have neither a price nor an inventory entry, or
        /// that are "RemoveAds" on Standalone are also dropped, with a warning.
        /// </summary>
        private bool IsVisible(GameItem item)
        {
            if (item.info.category != category 
                || (!item.info.visible && (item.inventoryItem == null || item.membership != null))
                || item.info.visibleFromSeason > seasonIndex && item.inventoryItem == null)
            {
                return false;
            }

            if (item.catalogItem == null)
            {
                logger.Warn("Can't find", item.info.name, "in catalog");
                return false;
            }

            if (item.price == null && item.inventoryItem == null)
            {
                logger.Warn("Can't find supported price of", item.info.name);
                return false;
            }
            
            if (item.info.name == "RemoveAds" && Singleton<GameManager>.Instance.Platform == Platform.Standalone)
            {
                logger.Warn("Unsupported", item.info.name, "on this platform");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs only while the item still counts as new: it hides the badge and records the item
        /// name in settings.
        /// </summary>
        private void SetSelectedNewItem(ShopItemCell cell)
        {
            if (cell.item.IsNew)
            {
                cell.newImage.enabled = false;
                SettingsManager.Instance.SetSelectedNewItem(cell.item.info.name);
            }
        }

        /// <summary>
        /// Also runs on deselect: selectedCell becomes null and the event carries selected = false,
        /// but the new-item badge is cleared either way.
        /// </summary>
        private void OnCellSelect(ShopItemCell cell, bool selected)
        {
            logger.Trace("OnCellSelect", cell.item.info.name, selected);
            selectedCell = selected ? cell : null;
            SetSelectedNewItem(cell);
            EventBus.Dispatch(new GameItemSelected(cell.item, selected));
        }

        /// <summary>
        /// Switches the toggle off without notification, so no GameItemSelected is dispatched.
        /// </summary>
        public virtual void ClearSelection()
        {
            if (selectedCell)
            {
                selectedCell.toggle.SetIsOnWithoutNotify(false);
                selectedCell = null;
            }
        }
    }
}
