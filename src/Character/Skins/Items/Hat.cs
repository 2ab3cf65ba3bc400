/*
 * Hat skin part that sets its MeshRenderer material from the ClothingItemInfo equal to the
 * selected item and finds skins by asset name. It also exposes which hairs fit with it and which
 * hair to use underneath, for other code to read.
 */
using System.Linq;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Skins.Items
{
    public class Hat : SkinBase
    {
        [SerializeField] private ClothingItemInfo[] clothingItems;
        [SerializeField] private HairInfo[] compatibleHairs;
        [SerializeField] private HairInfo hairUnderHat;

        private MeshRenderer meshRenderer;

        public HairInfo[] CompatibleHairs => compatibleHairs;
        public HairInfo HairUnderHat => hairUnderHat;

        public override void Init()
        {
            base.Init();

            meshRenderer = GetComponent<MeshRenderer>();
        }

        protected override void Select(ShopItemInfo skin)
        {
            // Single throws when no entry or several entries equal the item, so each selectable
            // item must appear exactly once.
            var clothingItem = clothingItems.Single(x => x == skin);
            
            meshRenderer.material = clothingItem.material;
        }

        public override bool HasSkin(string skinId)
        {
            return clothingItems.Any(x => x.name == skinId);
        }
    }
}
