/*
 * Head skin part: selecting it sends its HeadInfo body material to the SkinController, whatever
 * item was passed in, and HasSkin matches its HeadInfo name.
 */
using ElteVan.Mimicry.Shop;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Skins.Items
{
    public class Head : SkinBase
    {
        [SerializeField] private HeadInfo info;

        protected override void Select(ShopItemInfo skin)
        {
            skinController.BodyMaterialChanged(info.bodyMaterial);
        }

        public override bool HasSkin(string skinId)
        {
            return info.name == skinId;
        }
    }
}
