/*
 * Lists the current special offers as cards, rebuilt each time the offer list changes. Each card's
 * layout is chosen by its reward count. Unowned offers show a price, start a purchase and count
 * down to the shared end time. Owned ones show the take label and are consumed. The menu announces
 * its open and closed state on the event bus.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.SpecialOffers
{
	public class SpecialOffersMenu : BaseMenu
	{
		[SerializeField] private Button              backButton;
		[SerializeField] private SpecialOfferCell    offerCell1Prefab;
		[SerializeField] private SpecialOfferCell    offerCell2Prefab;
		[SerializeField] private SpecialOfferCell    offerCell3Prefab;
		[SerializeField] private GameObject          offerCellsContainer;

		private RewardsManager RewardsManager => RewardsManager.Instance;

		private readonly Subscriptions offerCellsSubscriptions = new Subscriptions();
		private SpecialOfferCell[] offerCells;
		
		private SpecialOfferManager SpecialOfferManager => SpecialOfferManager.Instance;
		private SettingsManager                 SettingsManager => SettingsManager.Instance;

		private void OnEnable()
		{
			// Cards left from an earlier opening are removed before the offer subscription builds
			// them again.
			offerCellsContainer.DestroyChildren();
			
			subscriptions
				.Add(backButton.onClick.Subscribe(router.Back))
				.Add(EscHandler.Instance.Subscribe(router.Back))
				.Add(SpecialOfferManager.Offers.Subscribe(UpdateOffers, true));
			
			EventBus.Dispatch(new SpecialOfferMenuEnabled(true));
		}

		private void UpdateOffers(SpecialOffer[] offers)
		{
			// Card handlers are released before their cards are destroyed, so each rebuild starts
			// with an empty handler set.
			offerCellsSubscriptions.UnsubscribeAll();
			offerCellsContainer.DestroyChildren();
			
			offerCells = offers.Select(CreateOfferCell).ToArray();
		}

		private SpecialOfferCell CreateOfferCell(SpecialOffer offer)
		{
			// The reward count picks the prefab; a count outside 1 to 3 throws.
			return offer.itemRewards.Length switch
			{
				1     => CreateOfferCell(offer, offerCell1Prefab),
				2     => CreateOfferCell(offer, offerCell2Prefab),
				3     => CreateOfferCell(offer, offerCell3Prefab),
				var _ => throw new ArgumentOutOfRangeException(nameof(offer), offer.itemRewards.Length, "invalid reward count")
			};
		}

		private SpecialOfferCell CreateOfferCell(SpecialOffer offer, SpecialOfferCell prefab)
		{
			var offerCell = Instantiate(prefab, offerCellsContainer.transform);
			
			// The prefab needs at least as many reward slots as there are rewards. The first
			// override matching a reward's type replaces its icon.
			for (int i = 0; i < offer.itemRewards.Length; ++i)
			{
				var rewardCell = offerCell.rewardCells[i];
				var reward = offer.itemRewards[i];
				var rewardInfo = RewardsManager.GetRewardInfo(reward.type, reward.id);
				var rewardOverride = offer.config.rewardOverrides.FirstOrDefault(@override => @override.type == reward.type);
				var itemName = LocalizationManager.GetTranslation(rewardInfo.NameTerm, true, 0, true, false, null, null, true);

				rewardCell.titleText.text = $"{reward.amount} {itemName}";
				rewardCell.iconImage.sprite = rewardOverride != null ? rewardOverride.icon : rewardInfo.icon;
			}
			
			offerCell.backgroundImage.color = offer.config.backgroundColor;
			offerCell.profitText.text = $"x{offer.config.profit}";
			
			// Only unowned offers can be bought and get a countdown; an expiring countdown
			// triggers OnTimerExpired.
			if(offer.item.inventoryItem == null)
			{
				offerCell.buyButtonText.text = offer.item.LocalizedPriceString;
				offerCellsSubscriptions.Add(offerCell.buyButton.onClick.Subscribe(() => BuyOffer(offer)));
				
				var timeLeft = SettingsManager.OfferEndTime - DateTime.Now;
				offerCell.timer.StartTimer(timeLeft, TimerFormat.ChestTimer);
				offerCellsSubscriptions.Add(offerCell.timer.onTimerExpired.Subscribe(OnTimerExpired));
			}
			else
			{
				offerCell.buyButtonText.text = Strings.take;
				offerCellsSubscriptions.Add(offerCell.buyButton.onClick.Subscribe(() => ConsumeOffer(offer)));
				
				offerCell.timer.StopTimer();
			}

			return offerCell;
		}

		private void BuyOffer(SpecialOffer offer)
		{
			// Because a null user event is passed, OnPurchaseSucceed sends no UserEvent for offer
			// purchases.
			PurchaseItem(offer.item, null);
		}

		protected override void OnPurchaseSucceed(GameItem item, string userEvent = null)
		{
			if (userEvent != null)
			{
				EventBus.Dispatch(new UserEvent(userEvent, item.info.storeId));
			}
		}

		private void ConsumeOffer(SpecialOffer offer)
		{
			// Owned offers are consumed rather than bought, with the call wrapped in UsingLoading.
			UsingLoading(() => UserService.ConsumeItem(offer.item));
		}

		private async void OnTimerExpired()
		{
			// Waits half a second after the countdown ends, then refreshes the inventory so the
			// offer list can be rebuilt from fresh data.
			await Task.Delay(500);
			await UserService.UpdateInventory();
		}

		protected override void OnDisable()
		{
			// Card handlers sit in their own set, so they are released here; the closed event is
			// sent after the base cleanup.
			offerCellsSubscriptions.UnsubscribeAll();
			base.OnDisable();
			EventBus.Dispatch(new SpecialOfferMenuEnabled(false));
		}
	}
}
