/*
 * JSON shape of one reward, with the type kept as a string.
 */
using System;

namespace ElteVan.Mimicry.Seasons.Rewards.Generators
{
	[Serializable]
	public class SeasonRewardJson
	{
		public string type;
		public string id;
		public int amount;
	}
}
