using ElteVan.Mimicry.Character.Skins;
using UnityEngine;

namespace ElteVan.Mimicry.Shop
{
    /// <summary>
    /// A hair skin for one gender.
    /// </summary>
    [CreateAssetMenu(fileName = "Hair", menuName = "Mimicry/Shop/Hair Info")]
    public class HairInfo : ShopItemInfo
    {
        public Gender gender;
        public HairType type;
    }
}
