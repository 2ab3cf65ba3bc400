/*
 * Bus event carrying expanded rewards; ExpandedRewardHandler subscribes to it and shows them in
 * order.
 */
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Seasons.Events
{
	public class ExpandedRewardsRewarded : IEvent
	{
		public readonly ExpandedReward[] rewards;

		public ExpandedRewardsRewarded(ExpandedReward[] rewards)
		{
			this.rewards = rewards;
		}
	}
}
