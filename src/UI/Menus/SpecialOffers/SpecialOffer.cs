/*
 * Data types for special offers: a dated purchase record, a live offer that pairs a serialized
 * config with its shop item, and icon overrides per reward type.
 */
using System;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.User;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.SpecialOffers
{
	[Serializable]
	public class PurchasedOffer
	{
		/// <summary>
		/// Compared with DateTime.Today when offers are built, so a record hides its offer only on
		/// that same day.
		/// </summary>
		public DateTime date;
		public string   offerId;

		public PurchasedOffer(DateTime date, string offerId)
		{
			this.date    = date;
			this.offerId = offerId;
		}
	}
	
	public class SpecialOffer
	{
		public readonly SpecialOfferConfig       config;
		public readonly GameItem                 item;
		public readonly SeasonReward[]           itemRewards;

		public SpecialOffer(SpecialOfferConfig config, GameItem item)
		{
			this.config = config;
			this.item   = item;

			// The rewards are parsed from the item's name, and their count (1 to 3) picks the card
			// layout that shows the offer.
			itemRewards = SeasonReward.Parse(item.info.name);
		}
	}
	
	[Serializable]
	public class SpecialOfferConfig
	{
		public ShopItemInfo                info;
		public int                         profit;
		public Color                       backgroundColor;
		/// <summary>
		/// For each reward type listed here, the override's icon replaces the default reward icon.
		/// </summary>
		public SpecialOfferRewardOverride[] rewardOverrides;
	}

	[Serializable]
	public class SpecialOfferRewardOverride
	{
		public RewardType type;
		public Sprite     icon;
	}
}
