/*
 * Reward states in declared order: Initial, then Completed, then Rewarded.
 */
namespace ElteVan.Mimicry.Seasons.Rewards
{
	public enum RewardStatus
	{
		Initial,
		Completed,
		Rewarded
	}
}
