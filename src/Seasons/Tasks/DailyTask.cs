/*
 * Serializable daily task definition with game modes, level, a count cap and a reward.
 */
using System;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Seasons.Rewards;

namespace ElteVan.Mimicry.Seasons.Tasks
{
	[Serializable]
	public class DailyTask
	{
		public string id;
		public string type;
		public GameMode[] modes;
		public string date;
		public TaskLevel level;
		public int maxCount;
		public SeasonReward reward;

		/// <summary>
		/// Parses the date string on every read, so a malformed value throws each time.
		/// </summary>
		public DateTime Date => DateTime.Parse(date);
		public string TitleTerm => "DailyTasks/" + type;
	}
}
