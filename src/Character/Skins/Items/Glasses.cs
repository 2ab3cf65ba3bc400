/*
 * Glasses skin part that swaps its Renderer's material to the one of the ClothingItemInfo matching
 * the selected shop item; HasSkin matches entries by asset name.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Skins.Items
{
    public class Glasses : SkinBase
    {
        [SerializeField] private ClothingItemInfo[] clothingItems;
        
        private Renderer meshRenderer;

        public override void Init()
        {
            base.Init();
            
            meshRenderer = GetComponent<Renderer>();
        }
        
        protected override void Select(ShopItemInfo skin)
        {
            // Single throws unless exactly one entry equals the given item, so each selectable
            // item must be listed once.
            var clothingItem = clothingItems.Single(x => x == skin);
            
            meshRenderer.material = clothingItem.material;
        }
        
        public override bool HasSkin(string skinId)
        {
            return clothingItems.Any(x => x.name == skinId);
        }
    }
}
