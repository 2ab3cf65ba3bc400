using System;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using UnityEngine;
using Offer = ElteVan.Mimicry.User.PlayFab.Data.Offer;

namespace ElteVan.Mimicry.Shop
{
    /// <summary>
    /// The server's current gold offer joined with its configured items: prices of both, the gold
    /// the offer gives, the discount and the seconds left.
    /// </summary>
    public class GoldOffer
    {
        private readonly GoldOfferConfig config;
        private readonly GameItem originalItem;

        public GoldOffer(GoldOfferConfig config, GameItem originalItem, GameItem offerItem, Offer offer)
        {
            this.config = config;
            this.originalItem = originalItem;
            OfferGameItem = offerItem;
            RemainingSeconds = offer.remainingSeconds;
        }

        public GameItem OfferGameItem { get; }

        /// <summary>
        /// Counted down by the views that show the offer.
        /// </summary>
        public int RemainingSeconds { get; set; }

        public string OfferPrice => OfferGameItem.LocalizedPriceString;

        public string OriginalPrice => originalItem.LocalizedPriceString;

        public int CoinsCount => (int)SceneSingleton<ShopManager>.Instance.GetCoinCount(OfferGameItem.catalogItem.Bundle);

        public Sprite ShopIcon => config.offerItemInfo.shopIcon;

        /// <summary>
        /// The price cut against the original item, e.g. "-40%"; empty when either price is unknown.
        /// </summary>
        public string Discount
        {
            get
            {
                var offerPrice = OfferGameItem.price;
                var originalPrice = originalItem.price;
                if (offerPrice == null || originalPrice == null || originalPrice.amount == 0)
                {
                    return string.Empty;
                }

                return $"-{Math.Round(100.0 * (1.0 - (double)offerPrice.amount / originalPrice.amount))}%";
            }
        }
    }
}
