using System.Collections.Generic;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Routing;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    /// <summary>
    /// Base of the character editor's skin grids: one category's skin assets in rows of toggled
    /// cells, with one selected cell.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    [RequireComponent(typeof(ToggleGroup))]
    public abstract class BaseCategoryMenu : BaseMenu
    {
        // Inspector

        [SerializeField] protected ShopCategoryInfo category;
        [SerializeField] protected GameObject itemRowsContainer;
        [SerializeField] protected ShopItemRow itemRowPrefab;

        // Fields

        protected readonly List<ShopItemCell> cells = new List<ShopItemCell>();
        protected ShopItemCell selectedCell;
        protected ShopItemInfo[] infos;
        protected ToggleGroup toggleGroup;
        protected ScrollRect scroll;

        protected static SkinManager SkinManager => SkinManager.Instance;

        // Methods

        protected override void Awake()
        {
            base.Awake();
            scroll = GetComponent<ScrollRect>();
            toggleGroup = GetComponent<ToggleGroup>();
        }

        /// <summary>
        /// Turns the selected cell off without raising its toggle event.
        /// </summary>
        public void ClearSelection()
        {
            if (selectedCell)
            {
                selectedCell.toggle.SetIsOnWithoutNotify(false);
                selectedCell = null;
            }
        }
    }
}
