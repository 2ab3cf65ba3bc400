/*
 * Serializable reward configuration tree: RewardConfig holds RewardConfig2 entries, which hold
 * RewardConfig3 leaves, so nesting stops at three levels.
 */
using System;

namespace ElteVan.Mimicry.Seasons.Chests
{
	[Serializable]
	public class RewardConfig : RewardConfigBase
	{
		public RewardConfig2[] rewards;
	}

	[Serializable]
	public class RewardConfig2 : RewardConfigBase
	{
		public RewardConfig3[] rewards;
	}

	[Serializable]
	public class RewardConfig3 : RewardConfigBase
	{
	}

	/// <summary>
	/// Fields shared by every level; the numeric ones are nullable so each may be absent.
	/// </summary>
	[Serializable]
	public class RewardConfigBase
	{
		public RewardConfigType type;
		public float? chance;
		public int? value;
		public int? from;
		public int? to;
	}
}
