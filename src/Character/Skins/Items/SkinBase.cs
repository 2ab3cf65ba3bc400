/*
 * Base for one part of a character's skin. Init finds the SkinController in the parents and must
 * run before SetActive selects, since subclasses use that controller and the renderers they cache
 * in Init. Clear drops every subscription a subclass added in Init.
 */
using System.Collections.Generic;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Skins.Items
{
    public abstract class SkinBase : MonoBehaviour
    {
        [InspectorButton("FillIncompatibleSkins", "Fill incompatible skins")]
        [SerializeField] protected int buttonFillIncompatible;
        [SerializeField] protected ShopCategoryInfo category;
        [SerializeField] protected List<SkinBase> incompatibleSkins;
        [SerializeField] protected ShopCategoryInfo[] incompatibleCategories;
        
        protected SkinController skinController;
        protected readonly Subscriptions subscriptions = new();

        protected abstract void Select(ShopItemInfo skin);

        public abstract bool HasSkin(string skinId);
        
        public ShopCategoryInfo Category => category;
        public List<SkinBase> IncompatibleSkins => incompatibleSkins;
        public ShopCategoryInfo[] IncompatibleCategories => incompatibleCategories;
        
        public virtual void Init()
        {
            skinController = GetComponentInParent<SkinController>();
        }

        public void Clear()
        {
            subscriptions.UnsubscribeAll();
        }

        public void SetActive(bool active, ShopItemInfo skin = null)
        {
            gameObject.SetActive(active);   
            
            // A Unity object's bool conversion is false for null and destroyed objects, so skin
            // may be omitted to just show or hide the part.
            if (active && skin)
                Select(skin);
        }
    }
}
