/*
 * Serializable status arrays for the free and premium reward tracks.
 */
using System;

namespace ElteVan.Mimicry.Seasons.Rewards
{
	[Serializable]
	public class RewardsStatuses
	{
		public RewardStatus[] free;
		public RewardStatus[] premium;
	}
}
