/*
 * Suit skin part: selecting writes the item's material into slot itemMaterialIndex of its
 * SkinnedMeshRenderer, and body materials from the SkinController fill slot bodyMaterialIndex
 * unless that is -1. It also exposes a default HairInfo for other code.
 */
using System.Linq;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Skins.Items
{
    public class Suit : SkinBase
    {
        [SerializeField] private ClothingItemInfo[] clothingItems;
        [SerializeField] private HairInfo defaultHair;
        [SerializeField] private int itemMaterialIndex;
        [SerializeField] private int bodyMaterialIndex;

        private SkinnedMeshRenderer meshRenderer;

        public HairInfo DefaultHair => defaultHair;

        public override void Init()
        {
            base.Init();
            
            subscriptions.Add(new BodyMaterialChangedSubscription(skinController, OnBodyMaterialChanged));

            meshRenderer = GetComponent<SkinnedMeshRenderer>();
        }
        
        protected override void Select(ShopItemInfo skin)
        {
            // Single throws unless exactly one entry equals the selected item.
            var clothingItem = clothingItems.Single(x => x == skin);
            
            // sharedMaterials returns a copy of the array, so the edited copy must be assigned
            // back for the slot to change.
            var materials = meshRenderer.sharedMaterials;
            materials[itemMaterialIndex] = clothingItem.material;
            meshRenderer.materials = materials;
        }
        
        private void OnBodyMaterialChanged(Material material)
        {
            // With -1 every slot is left untouched.
            if (bodyMaterialIndex == -1)
                return;
            
            var materials = meshRenderer.sharedMaterials;
            materials[bodyMaterialIndex] = material;
            meshRenderer.materials = materials;
        }
        
        public override bool HasSkin(string skinId)
        {
            return clothingItems.Any(x => x.name == skinId);
        }
    }
}
