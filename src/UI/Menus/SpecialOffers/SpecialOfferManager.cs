/*
 * Builds the list of special offers from the user's game items and the serialized configs, and
 * records real-money purchases of configured offers. Unowned offers appear only inside a one-hour
 * window kept in the settings' OfferEndTime, and then stay hidden for 30 minutes. An offer bought
 * today stays hidden. An offer already in the inventory is always listed so it can be taken.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Shop.Events;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Observables;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.SpecialOffers
{
	public class SpecialOfferManager : SceneSingleton<SpecialOfferManager>
	{
		[SerializeField] private SpecialOfferConfig[] configs;
		
		private readonly ElteVan.Mimicry.Utility.Observables.IObservable<SpecialOffer[]> offers;

		private SettingsManager SettingsManager => SettingsManager.Instance;
		private readonly Subscriptions subscriptions = new Subscriptions();

		public SpecialOfferManager()
		{
			// The offer observable is derived from the game items through BuildOffers.
			offers = UserService.GameItems.Map(BuildOffers);
		}

		public override void OnEnable()
		{
			base.OnEnable();
			subscriptions.Add(EventBus.Subscribe<PurchaseRealMoneySucceed>(OnPurchaseRealMoneySucceed));
		}

		private void OnPurchaseRealMoneySucceed(PurchaseRealMoneySucceed e)
		{
			// Only purchases whose product id matches a configured offer are recorded, and the
			// inventory refresh is started without being awaited.
			if (configs.Any(config => config.info.storeId == e.productId))
			{
				SettingsManager.AddPurchasedOffer(e.productId);
				UserService.UpdateInventory().DontWait();
			}
		}
		
		public ElteVan.Mimicry.Utility.Observables.IObservable<SpecialOffer[]> Offers => offers;

		private SpecialOffer[] BuildOffers(GameItem[] gameItems)
		{
			var areOffersEnabled = CheckOffersEnabled();

			// A record's offerId holds the store id passed in at purchase, so it is matched
			// against storeId below.
			var purchasedOffers = SettingsManager.GetPurchasedOffers().Where(x => x.date == DateTime.Today).ToHashSet(offer => offer.offerId);
			
			return configs
				.Select(config =>
				{
					var item = gameItems.FirstOrDefault(item => item.info == config.info);
					return new SpecialOffer(config, item);
				})
				.Where(offer => offer.item != null)
				.Where(offer => offer.item.inventoryItem != null || (areOffersEnabled && !purchasedOffers.Contains(offer.item.info.storeId)))
				.ToArray();
		}

		private bool CheckOffersEnabled()
		{
			// Ten minutes past the end returns false. Forty-five minutes past opens a new window
			// ending one hour from now and returns true. Before the end it returns true.
			if (DateTime.Now > SettingsManager.OfferEndTime)
			{
				if ((DateTime.Now - SettingsManager.OfferEndTime).TotalMinutes < 30)
				{
					return false;
				}

				SettingsManager.OfferEndTime = DateTime.Now.AddHours(1);
			}

			return true;
		}

		public override void OnDisable()
		{
			base.OnDisable();
			subscriptions.UnsubscribeAll();
		}
	}
}
