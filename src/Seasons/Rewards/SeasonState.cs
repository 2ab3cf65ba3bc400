/*
 * Serializable season progress: an index and the rewarded count on each track.
 */
using System;

namespace ElteVan.Mimicry.Seasons.Rewards
{
	[Serializable]
	public class SeasonState
	{
		public int seasonIndex;
		public int freeRewardedCount;
		public int premiumRewardedCount;
	}
}
