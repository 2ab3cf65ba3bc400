using UnityEngine;

namespace ElteVan.Mimicry.Shop
{
    /// <summary>
    /// A clothing skin drawn with its own material on the matching body part.
    /// </summary>
    [CreateAssetMenu(fileName = "Clothing", menuName = "Mimicry/Shop/Clothing Item Info")]
    public class ClothingItemInfo : ShopItemInfo
    {
        public Material material;
    }
}
