using System;

namespace ElteVan.Mimicry.Shop
{
    /// <summary>
    /// Pairs a discounted gold offer item with the regular item it is compared against.
    /// </summary>
    [Serializable]
    public class GoldOfferConfig
    {
        public ShopItemInfo offerItemInfo;
        public ShopItemInfo originalItemInfo;
    }
}
