/*
 * Pairs a shop item with the chest type it sells, set in the inspector.
 */
using System;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Shop;

namespace ElteVan.Mimicry.UI.Menus.Seasons.Chests.ChestInfo
{
    [Serializable]
    public class ChestShopInfo
    {
        public ChestType type;
        public ShopItemInfo info;
    }
}
