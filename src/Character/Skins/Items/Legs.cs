/*
 * Legs skin part on a SkinnedMeshRenderer with several material slots: selecting an item writes
 * its material into slot itemMaterialIndex, and body material changes from the SkinController go
 * into slot bodyMaterialIndex, which -1 turns off.
 */
using System.Linq;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Skins.Items
{
    public class Legs : SkinBase
    {
        [SerializeField] private ClothingItemInfo[] clothingItems;
        [SerializeField] private int itemMaterialIndex;
        [SerializeField] private int bodyMaterialIndex;
        
        private SkinnedMeshRenderer meshRenderer;

        public override void Init()
        {
            base.Init();
            
            subscriptions.Add(new BodyMaterialChangedSubscription(skinController, OnBodyMaterialChanged));
            
            meshRenderer = GetComponent<SkinnedMeshRenderer>();
        }
        
        protected override void Select(ShopItemInfo skin)
        {
            var clothingItem = clothingItems.Single(x => x == skin);
            
            // The array is copied, edited and assigned back, because changing one element of the
            // returned array does not update the renderer.
            var materials = meshRenderer.sharedMaterials;
            materials[itemMaterialIndex] = clothingItem.material;
            meshRenderer.materials = materials;
        }

        private void OnBodyMaterialChanged(Material material)
        {
            // -1 means no body slot; any other value must be a valid index into the renderer's
            // materials.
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
