/*
 * Season reward that also carries nested season rewards, such as the contents passed on for a
 * chest.
 */
using System;

namespace ElteVan.Mimicry.Seasons.Rewards
{
	[Serializable]
	public class ExpandedReward : SeasonReward
	{
		public SeasonReward[] rewards;
	}
}
