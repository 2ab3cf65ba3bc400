/*
 * Inspector settings for generating one kind of season reward.
 */
using System;

namespace ElteVan.Mimicry.Seasons.Rewards.Generators
{
	[Serializable]
	public class RewardGeneratorConfig
	{
		public RewardType type;
		public string id;
		public int[] amountValues;

		public int countInSeason;
		public int[] rewardLevels;

		/// <summary>
		/// Enum name alone when id is empty, else the name, an underscore and the id: Gold with id
		/// "x" gives "Gold_x".
		/// </summary>
		public string Id => string.IsNullOrEmpty(id) ? $"{type:G}" : $"{type:G}_{id}";
	}
}
