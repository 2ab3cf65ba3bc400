using ElteVan.Mimicry.Character.Skins;
using UnityEngine;

namespace ElteVan.Mimicry.Shop
{
    /// <summary>
    /// A head skin; it sets the character's gender and the material of the bare body.
    /// </summary>
    [CreateAssetMenu(fileName = "Head", menuName = "Mimicry/Shop/Head Info")]
    public class HeadInfo : ShopItemInfo
    {
        public Gender gender;
        public Material bodyMaterial;
    }
}
