/*
 * Scene singleton that turns the player's current server offer into a GoldOffer by matching its
 * store id against the configured gold offers and looking up the related game items. The
 * observable is mapped once in the constructor from UserService.CurrentOffer. UpdateGoldOffer
 * fetches and converts on demand, and each login triggers a migration of locally recorded used
 * offers.
 */
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.User.PlayFab.Events;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Observables;
using UnityEngine;

namespace ElteVan.Mimicry.Shop
{
	public class OfferManager : SceneSingleton<OfferManager>
	{
		[SerializeField] private GoldOfferConfig[] goldOffers;

		private SettingsManager SettingsManager => SettingsManager.Instance;

		private readonly Subscriptions subscriptions = new();
		private readonly IObservable<GoldOffer> goldOfferCache;

		public OfferManager()
		{
			goldOfferCache = UserService
				.CurrentOffer
				.Map(ConvertOffer);
		}

		public override void OnEnable()
		{
			base.OnEnable();

			// Subscribed on each enable and cleared in OnDisable, so re-enabling does not stack
			// handlers.
			subscriptions.Add(EventBus.Subscribe<PlayerLoggedIn>(MigrateUsedOffers));
		}

		public IObservable<GoldOffer> GoldOffer => goldOfferCache;

		public async Task<GoldOffer> UpdateGoldOffer()
		{
			var offer = await UserService.UpdateOffer();
			return await ConvertOffer(offer);
		}

		/// <summary>
		/// Returns null for no offer or for a store id with no config. Single throws unless the
		/// game items hold exactly one item for the config's original info and exactly one for its
		/// offer info.
		/// </summary>
		private async Task<GoldOffer> ConvertOffer(User.PlayFab.Data.Offer playFabOffer)
		{
			if (playFabOffer == null)
			{
				return null;
			}

			if (!goldOffers.TryGetFirst(offer => offer.offerItemInfo.storeId == playFabOffer.storeId,
				out var config))
			{
				logger.Warn("Can't find gold offer for", playFabOffer.storeId);
				return null;
			}

			var gameItems = await UserService.GameItems.GetValue();
			var originalItem = gameItems.Single(item => item.info == config.originalItemInfo);
			var offerItem = gameItems.Single(item => item.info == config.offerItemInfo);

			return new GoldOffer(config, originalItem, offerItem, playFabOffer);
		}

		/// <summary>
		/// Takes the last config whose offer item name is recorded as used, sends its store id to
		/// the server, and calls ClearGoldOffersUsed only after that call returns; when no name
		/// matches, nothing happens.
		/// </summary>
		private async void MigrateUsedOffers()
		{
			var migratedOffer = goldOffers.LastOrDefault(offer =>
				SettingsManager.GoldOffersUsed.Contains(offer.offerItemInfo.name));

			if (migratedOffer != null)
			{
				await PlayFabFunctions.HandleGoldPurchase(migratedOffer.offerItemInfo.storeId);
				SettingsManager.ClearGoldOffersUsed();
			}
		}

		public override void OnDisable()
		{
			base.OnDisable();

			subscriptions.UnsubscribeAll();
		}
	}
}
