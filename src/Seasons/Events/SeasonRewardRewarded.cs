/*
 * Bus event carrying a single season reward.
 */
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Seasons.Events
{
	public class SeasonRewardRewarded : IEvent
	{
		public readonly SeasonReward reward;

		public SeasonRewardRewarded(SeasonReward reward)
		{
			this.reward = reward;
		}
	}
}
