/*
 * Hair skin part: selecting does nothing, its colour follows the SkinController's hair colour
 * changes subscribed in Init, and Hairless hair ignores them.
 */
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Skins.Items
{
    public class Hair : SkinBase
    {
        [SerializeField] private HairInfo info;
        
        private MeshRenderer meshRenderer;

        public override void Init()
        {
            base.Init();
            
            subscriptions.Add(new HairColorChangedSubscription(skinController, OnHairColorChanged));

            meshRenderer = GetComponent<MeshRenderer>();
        }
        
        protected override void Select(ShopItemInfo skin)
        {
        }

        private void OnHairColorChanged(Color color)
        {
            // Reading material gives this renderer its own material instance, so recolouring does
            // not touch other objects sharing the asset.
            if (info.type != HairType.Hairless)
                meshRenderer.material.color = color;
        }
        
        public override bool HasSkin(string skinId)
        {
            return info.name == skinId;
        }
    }
}
