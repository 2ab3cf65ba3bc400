/*
 * Shows a modal popup that asks the player to confirm a special offer or an ad reward, and returns
 * a task the caller awaits. Each Confirm call shows one of four cell layouts, fills it, makes a
 * new completion source and hooks buttons to it. Any handler first plays the close animation, then
 * hides the popup and releases the hooks, and then resolves the task: true for buy or watch, false
 * for the shop button, canceled for close, overlay or timer expiry.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PlayFab.ClientModels;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.User.Settings;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.SpecialOffers
{
	public class SpecialOfferConfirmation : SceneSingleton<SpecialOfferConfirmation>
	{
		/// <summary>
		/// Cells 1 to 3 show offers with that many rewards; cell 4 is the ad reward layout.
		/// </summary>
		[SerializeField] private SpecialOfferCell offerCell1;
		[SerializeField] private SpecialOfferCell offerCell2;
		[SerializeField] private SpecialOfferCell offerCell3;
		[SerializeField] private AdRewardOfferCell offerCell4;

		[SerializeField] private Button overlayButton;
		[SerializeField] private Animator animator;
		/// <summary>
		/// Seconds to wait after the close trigger before hiding; 0.15 becomes a 150 ms delay.
		/// </summary>
		[SerializeField] private float closeAnimationDelay = 0.15f;

		private readonly Subscriptions subscriptions = new Subscriptions();
		private TaskCompletionSource<bool> promise = new TaskCompletionSource<bool>();

		private RewardsManager RewardsManager => RewardsManager.Instance;
		private LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;
		private SettingsManager SettingsManager => SettingsManager.Instance;
		
		public Task<bool> Confirm(SpecialOffer offer)
		{
			// The reward count chooses the layout; a count outside 1 to 3 throws instead of
			// returning a task.
			return offer.itemRewards.Length switch
			{
				1    => Confirm(offer, offerCell1),
				2    => Confirm(offer, offerCell2),
				3    => Confirm(offer, offerCell3),
				var _ => throw new ArgumentOutOfRangeException(nameof(offer), offer.itemRewards.Length, "invalid reward count")
			};
		}
		
		private Task<bool> Confirm(SpecialOffer offer, SpecialOfferCell cell)
		{
			// Only the chosen cell stays visible and the ad cell is hidden, so one popup object
			// serves every layout.
			offerCell1.gameObject.SetActive(offerCell1 == cell);
			offerCell2.gameObject.SetActive(offerCell2 == cell);
			offerCell3.gameObject.SetActive(offerCell3 == cell);
			offerCell4.gameObject.SetActive(false);
			
			gameObject.SetActive(true);

			// The chosen cell needs at least as many reward slots as the offer has rewards. The
			// first override whose type matches the reward replaces its icon.
			for (int i = 0; i < offer.itemRewards.Length; ++i)
			{
				var    rewardCell = cell.rewardCells[i];
				var    reward     = offer.itemRewards[i];
				var    rewardInfo = RewardsManager.GetRewardInfo(reward.type, reward.id);
				var    rewardOverride = offer.config.rewardOverrides.FirstOrDefault(@override => @override.type == reward.type);
				var    itemName = LocalizationManager.GetTranslation(rewardInfo.NameTerm, true, 0, true, false, null, null, true);

				rewardCell.titleText.text = $"{reward.amount} {itemName}";
				rewardCell.iconImage.sprite = rewardOverride != null ? rewardOverride.icon : rewardInfo.icon;
			}

			cell.backgroundImage.color = offer.config.backgroundColor;
			cell.closeButtonImage.color = offer.config.backgroundColor;
			cell.profitText.text = $"x{offer.config.profit}";

			// An offer not yet owned shows its price and counts down to the shared end time; an
			// owned one shows the take label with the timer stopped.
			if (offer.item.inventoryItem == null)
			{
				cell.buyButtonText.text = offer.item.LocalizedPriceString;
				
				var timeLeft = SettingsManager.OfferEndTime - DateTime.Now;
				cell.timer.StartTimer(timeLeft, TimerFormat.ChestTimer);
			}
			else
			{
				cell.buyButtonText.text = Strings.take;
				cell.timer.StopTimer();
			}
			
			// A fresh source for each call. Buy resolves it true, shop resolves it false, and
			// close, overlay or timer expiry cancel it.
			promise = new TaskCompletionSource<bool>();

			subscriptions
				.Add(cell.buyButton.onClick.Subscribe(OnPositiveButtonClicked))
				.Add(cell.shopButton.onClick.Subscribe(OnNegativeButtonClicked))
				.Add(cell.closeButton.onClick.Subscribe(OnCancelButtonClicked))
				.Add(cell.timer.onTimerExpired.Subscribe(OnCancelButtonClicked))
				.Add(overlayButton.onClick.Subscribe(OnCancelButtonClicked));
			
			return promise.Task;
		}
		
		public Task<bool> Confirm(AdPlacementDetails placement)
		{
			offerCell1.gameObject.SetActive(false);
			offerCell2.gameObject.SetActive(false);
			offerCell3.gameObject.SetActive(false);
			offerCell4.gameObject.SetActive(true);

			gameObject.SetActive(true);

			// Single throws unless the placement's reward name parses to exactly one reward and
			// the ad cell has exactly one reward slot.
			var reward     = SeasonReward.Parse(placement.RewardName).Single();
			var rewardInfo = RewardsManager.GetRewardInfo(reward.type, reward.id);
			var itemName    = LocalizationManager.GetTranslation(rewardInfo.NameTerm, true, 0, true, false, null, null, true);

			var adRewardOfferCell = offerCell4;
			var rewardCell       = adRewardOfferCell.rewardCells.Single();
			rewardCell.titleText.text = $"{itemName} x{reward.amount}";
			rewardCell.iconImage.sprite = rewardInfo.icon;
			
			promise = new TaskCompletionSource<bool>();

			// Watching resolves true; this layout has no false path, and closing only cancels.
			subscriptions
				.Add(adRewardOfferCell.watchButton.onClick.Subscribe(OnPositiveButtonClicked))
				.Add(adRewardOfferCell.closeButton.onClick.Subscribe(OnCancelButtonClicked))
				.Add(overlayButton.onClick.Subscribe(OnCancelButtonClicked));
			
			return promise.Task;
		}
		
		/// <summary>
		/// Close is awaited first, so the caller resumes only once the popup is hidden and its
		/// button hooks are gone.
		/// </summary>
		private async void OnPositiveButtonClicked()
		{
			await Close();
			promise.SetResult(true);
		}
		
		private async void OnNegativeButtonClicked()
		{
			await Close();
			promise.SetResult(false);
		}

		private async void OnCancelButtonClicked()
		{
			await Close();
			// A canceled task reaches an awaiting caller as a TaskCanceledException rather than as
			// a false result.
			promise.SetCanceled();
		}

		private async Task Close()
		{
			animator.SetTrigger("Close");
			await Task.Delay((int) (closeAnimationDelay * 1000));
			
			// Releases every hook added by the last Confirm, so the next call starts with no stale
			// handlers.
			subscriptions.UnsubscribeAll();
			gameObject.SetActive(false);
		}
	}
}
