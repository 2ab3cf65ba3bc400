/*
 * Bus event carrying the single reward granted for a daily task.
 */
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Seasons.Events
{
	public class DailyTaskRewarded : IEvent
	{
		public readonly SeasonReward reward;

		public DailyTaskRewarded(SeasonReward reward)
		{
			this.reward = reward;
		}
	}
}
