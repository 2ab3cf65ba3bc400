/*
 * Builds a scrollable list of head skins in two sections, men's then women's, each under its own
 * title prefab, and keeps one selected toggle in sync with the head the player is wearing. The
 * cells are built once from SkinManager on the first enable. Later enables only reselect the
 * current head. Each selection is announced on the EventBus as a ShopItemSelected event. Cell
 * callbacks are ignored until the create/edit menu scene has loaded, which OnSceneLoaded detects
 * through a sceneLoaded hook that is added in Awake and removed in OnDestroy.
 */
using System.Linq;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    [RequireComponent(typeof(ScrollRect))]
    [RequireComponent(typeof(ToggleGroup))]
    public class HeadCategoryMenu : BaseCategoryMenu
    {
        /// <summary>
        /// Instantiated under the rows container just before the men's cells, so it works as that
        /// section's heading.
        /// </summary>
        [SerializeField] private GameObject manTitlePrefab;
        [SerializeField] private GameObject womanTitlePrefab;
        
        /// <summary>
        /// Set once the create/edit menu scene has loaded and the current head has been selected;
        /// nothing shown here sets it back to false.
        /// </summary>
        private bool isInitialized;
        
        protected override void Awake()
        {
            base.Awake();
            // The handler stays attached for the component's lifetime and is detached in
            // OnDestroy, so it never runs on a destroyed menu.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Other scene loads are ignored, so the menu keeps its current state and stays
            // uninitialized until this scene arrives.
            if (scene.name == MapExtension.GetPrimarySceneName(SceneType.CreateEditMenu))
            {
                SelectCurrentSkin();
                isInitialized = true;
            }
        }

        private void OnEnable()
        {
            logger.Trace("OnEnable", category.name);
            // Cells persist across disable and enable, so a later enable only reselects the worn
            // head instead of rebuilding the list.
            if (cells.Any()) SelectCurrentSkin();
            else FillItems();

            subscriptions.Add(cells.Select(cell => cell.OnSelect(OnCellSelect)));
        }

        private void Start()
        {
            logger.Trace("Start", category.name);
        }

        private void FillItems()
        {
             // Stored in the inherited infos field, which FillCells filters by gender.
             infos = SkinManager.GetSkinsInfo(category, true);
             logger.Trace("OnEnable", category.name, infos.Length, "items");
             // Clearing first keeps a rebuild from stacking new titles and rows on top of old
             // ones.
             itemRowsContainer.DestroyChildren();

             // Fill man items
             Instantiate(manTitlePrefab, itemRowsContainer.transform);
             // lastRow is passed by ref so FillCells can swap in a new row when the current one is
             // full, and the caller then continues with that newer row.
             var lastRow = Instantiate(itemRowPrefab, itemRowsContainer.transform);
             FillCells(Character.Skins.Gender.Man, ref lastRow);
             
             // Fill woman items
             Instantiate(womanTitlePrefab, itemRowsContainer.transform);
             FillCells(Character.Skins.Gender.Woman, ref lastRow);
        }
        
        private void FillCells(Character.Skins.Gender gender, ref ShopItemRow lastRow)
        {
            // Each info is cast to Shop.HeadInfo, so an info of any other type throws here. Only
            // items matching the requested gender are placed.
            foreach (var info in infos.Where(x => ((Shop.HeadInfo)x).gender == gender))
            {
                ShopItemCell cell;
                // When the row is full, a fresh row is created and its first free cell is taken.
                // For example, with four cells per row, six heads fill one row and two cells of
                // the next.
                if (!lastRow.TryGetFreeCell(out cell))
                {
                    lastRow = Instantiate(itemRowPrefab, itemRowsContainer.transform);
                    lastRow.TryGetFreeCell(out cell);
                }
			
                cell.info = info;
                cell.iconImage.sprite = info.shopIcon;
                // Putting every cell in one ToggleGroup lets only one head toggle be on at a time.
                cell.toggle.group = toggleGroup;
                cell.newImage.gameObject.SetActive(false);
                subscriptions.Add(cell.OnSelect(OnCellSelect));
                cells.Add(cell);
            }
        }

        /// <summary>
        /// Single throws unless exactly one cell holds the info of the currently worn head.
        /// </summary>
        private void SelectCurrentSkin()
        {
            ClearSelection();
            var headSkin = SkinManager.GetSkinInfo(SkinManager.CurrentSkin.head);
            selectedCell = cells.Single(x => headSkin == x.info);
            selectedCell.toggle.isOn = true;
            scroll.ScrollTo(itemRowsContainer, cells[0].gameObject); // Scroll to head on open
            EventBus.Dispatch(new ShopItemSelected(selectedCell.info, true));
        }

        /// <summary>
        /// Deselection clears selectedCell but dispatches nothing. Only a selection raises
        /// ShopItemSelected.
        /// </summary>
        private void OnCellSelect(ShopItemCell cell, bool selected)
        {
            if (!isInitialized) return;
            
            logger.Trace("OnCellSelect", cell.info.name, selected);
            selectedCell = selected ? cell : null;
            if (selected)
            {
                EventBus.Dispatch(new ShopItemSelected(cell.info, true));
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }
}
