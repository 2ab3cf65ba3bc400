/*
 * JSON shape of a season: an xp array plus free and premium reward lists.
 */
using System;

namespace ElteVan.Mimicry.Seasons.Rewards.Generators
{
	[Serializable]
	public class SeasonRewardsJson
	{
		public int[] xp;
		public SeasonRewardJson[] rewardsFree;
		public SeasonRewardJson[] rewardsPremium;
	}
}
