/*
 * Deserialized season: xp values plus free and premium reward lists.
 */
using System;

namespace ElteVan.Mimicry.Seasons.Rewards
{
	[Serializable]
	public class SeasonRewards
	{
		public int[] xp;
		public SeasonReward[] rewardsFree;
		public SeasonReward[] rewardsPremium;
	}
}
