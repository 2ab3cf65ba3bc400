/*
 * Shows the hair items of one category as toggle cells filtered to the current skin's gender, plus
 * a row of colour buttons. Start builds both lists and selects the cell matching the current skin;
 * later enables rebuild the items only when the selected cell's gender no longer matches, then
 * reselect. Selecting a cell dispatches ShopItemSelected and clicking a colour dispatches
 * HairColorChanged, so choices leave through the event bus. Colour button handlers sit in their
 * own collection released on destroy, while cell handlers use the base collection.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    using Mimicry.Shop;
    using Mimicry.UI.Events;
    using Mimicry.UI.Menus.Components;
    using Mimicry.Utility;
    using Mimicry.Utility.Events;
    using Mimicry.Utility.Events.Subscriptions;
    using Mimicry.Utility.Extensions;

    [RequireComponent(typeof(ScrollRect))]
    [RequireComponent(typeof(ToggleGroup))]
    public class HairCategoryMenu : BaseCategoryMenu
    {
        [SerializeField]
        private GameObject colorButtonsContainer;
        [SerializeField]
        private Button colorButtonPrefab;
        
        [SerializeField]
        private Color[] hairColors;

        private readonly Subscriptions colorButtonSubscriptions = new Subscriptions();

        private void OnEnable()
        {
            logger.Trace(nameof(OnEnable), category.name);

            // Unity calls OnEnable before Start, so on first activation cells is still empty and
            // Start does the setup.
            if (cells.Any())
            {
                // The skin's gender may have changed while the menu was hidden, which makes the
                // current cells the wrong set.
                if (IsDifferentGender(selectedCell.info))
                    FillItems();

                SelectCurrentSkin();
            }

            subscriptions.Add(cells.Select(cell =>
                cell.OnSelect(OnCellSelect)
            ));
        }

        private void Start()
        {
            logger.Trace(nameof(Start), category.name);

            FillItems();
            FillColorButtons();
            SelectCurrentSkin();
        }

        private void FillItems()
        {
            cells.Clear();

            infos = SkinManager.GetSkinsInfo(category, true);
            logger.Trace(nameof(Start), category.name, infos.Length, "items");

            itemRowsContainer.DestroyChildren();

            // The first row is created before the loop; if each row held four cells, six matching
            // items would fill one row and two cells of a second.
            var row = Instantiate(itemRowPrefab, itemRowsContainer.transform);
            foreach (var info in infos)
            {
                // Apply filter
                if (IsDifferentGender(info))
                    continue;

                if (!row.TryGetFreeCell(out var cell))
                {
                    row = Instantiate(itemRowPrefab, itemRowsContainer.transform);
                    row.TryGetFreeCell(out cell);
                }

                cell.info = info;
                cell.iconImage.sprite = info.shopIcon;
                cell.toggle.group = toggleGroup;
                // The new-item badge is hidden on every hair cell.
                cell.newImage.gameObject.SetActive(false);

                subscriptions.Add(cell.OnSelect(OnCellSelect));

                cells.Add(cell);
            }
        }

        private void FillColorButtons()
        {
            colorButtonsContainer.DestroyChildren();
            foreach (var hairColor in hairColors)
            {
                var button = Instantiate(colorButtonPrefab, colorButtonsContainer.transform);
                // Each button's click handler captures its own colour from this iteration.
                button.GetComponent<Image>().color = hairColor;

                colorButtonSubscriptions.Add(
                    button.onClick.Subscribe(() => OnColorButtonClick(hairColor))
                );
            }
        }

        private bool IsDifferentGender(ShopItemInfo info) =>
            info is HairInfo hair && hair.gender != SkinManager.CurrentSkin.gender;

        private void SelectCurrentSkin()
        {
            ClearSelection();
            var currentSkins = SkinManager.GetSkinsInfo(SkinManager.CurrentSkin);
            // SingleOrDefault throws if more than one cell matches the current skin; with no match
            // the first cell is used, which throws when cells is empty.
            var cell = cells
                .SingleOrDefault(x => currentSkins.Contains(x.info));
            selectedCell = cell != null ? cell : cells.First();
            selectedCell.toggle.isOn = true;
            scroll.ScrollTo(itemRowsContainer, selectedCell.gameObject);
        }

        private void OnCellSelect(ShopItemCell cell, bool selected)
        {
            logger.Trace(nameof(OnCellSelect), cell.info.name, selected);
            // A deselection clears the selected cell, and only a selection dispatches an event.
            selectedCell = selected ? cell : null;
            if (selected)
                EventBus.Dispatch(new ShopItemSelected(cell.info, true));
        }

        private void OnColorButtonClick(Color color) =>
            EventBus.Dispatch(new HairColorChanged(color));

        /// <summary>
        /// Colour buttons are built once in Start, so their handlers are released on destroy rather
        /// than on each disable.
        /// </summary>
        protected override void OnDestroy()
        {
            colorButtonSubscriptions.UnsubscribeAll();
        }
    }
}
