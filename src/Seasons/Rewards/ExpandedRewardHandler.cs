/*
 * Listens for ExpandedRewardsRewarded for the component's whole lifetime, from Awake to OnDestroy,
 * and presents the rewards of each event in sequence, waiting for one to finish before starting
 * the next.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Events;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.Seasons.Rewards
{
	public class ExpandedRewardHandler : MonoBehaviour
	{
		private RewardsManager RewardsManager => SceneSingleton<RewardsManager>.Instance;

		private readonly Subscriptions subscriptions = new();

		private void Awake()
		{
			subscriptions.Add(EventBus.Subscribe<ExpandedRewardsRewarded>(e => { ShowRewards(e.rewards); }));
		}

		/// <summary>
		/// Chest rewards go out as ChestRewardRewarded with a fresh promise, and the loop waits
		/// until a listener completes it; if reward.id names no ChestType, TryParse leaves type at
		/// its default. Other rewards show a notification with the amount and the icon that
		/// RewardsManager resolves.
		/// </summary>
		private async void ShowRewards(ExpandedReward[] rewards)
		{
			foreach (var reward in rewards)
			{
				if (reward.type == RewardType.Chest)
				{
					var closePromise = new TaskCompletionSource<bool>();

					System.Enum.TryParse(reward.id, out ChestType type);
					EventBus.Dispatch(new ChestRewardRewarded(type, reward.rewards, closePromise));
					await closePromise.Task;
				}
				else
				{
					var info = RewardsManager.GetRewardInfo(reward.type, reward.id);
					await RewardNotification.Instance.Show(reward.amount.ToString(), info.icon);
				}
			}
		}

		private void OnDestroy()
		{
			subscriptions.UnsubscribeAll();
		}
	}
}
