/*
 * Bus event carrying a chest type and its rewards, optionally with a promise the sender can await.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Seasons.Events
{
	public class ChestRewardRewarded : IEvent
	{
		public readonly ChestType type;
		public readonly SeasonReward[] rewards;
		/// <summary>
		/// Null when built with the two-argument constructor; ExpandedRewardHandler awaits it, so
		/// some listener has to complete it or that reward sequence never continues.
		/// </summary>
		public readonly TaskCompletionSource<bool> closePromise;

		public ChestRewardRewarded(ChestType type, SeasonReward[] rewards)
		{
			this.type = type;
			this.rewards = rewards;
		}

		public ChestRewardRewarded(ChestType type, SeasonReward[] rewards, TaskCompletionSource<bool> closePromise)
		{
			this.type = type;
			this.rewards = rewards;
			this.closePromise = closePromise;
		}
	}
}
