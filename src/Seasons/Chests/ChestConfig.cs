/*
 * Serializable per-type chest settings; the nullable fields allow values to be absent.
 */
using System;

namespace ElteVan.Mimicry.Seasons.Chests
{
	[Serializable]
	public class ChestConfig
	{
		public ChestType type;
		public int? xp;
		public int[] durations;
		public int? durationPerGold;
		public int? maxSpeedUpCount;
		public RewardConfig[] rewards;
	}
}
