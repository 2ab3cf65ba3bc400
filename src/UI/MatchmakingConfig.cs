/*
 * Holds serializable matchmaking settings. These are weights for age, level, language and filling
 * (each defaulting to 1), a round count defaulting to the configured value, and an optional time
 * for the next mode.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Game.Modes;
using JetBrains.Annotations;

namespace ElteVan.Mimicry.UI
{
	// must be serializable
	[Serializable]
	[UsedImplicitly]
	public class MatchmakingConfig
	{
		[Obsolete("Use SettingsManager.GameMode instead")]
		public GameMode mode;
		public float ageWeight = 1;
		public float levelWeight = 1;
		public float languageWeight = 1;
		public float fillingWeight = 1;
		public int roundCount = (int) Configuration.roundCount;
		public DateTime? nextModeTime;
		
		public override string ToString() {
			// Writes the fields on one line and leaves out mode; a null nextModeTime prints as
			// empty text, and string.Join over a single float gives just that number.
			return $"ageWeight: {ageWeight} " +
				$"levelWeight: {string.Join(",", levelWeight)} " +
				$"languageWeight: {string.Join(",", languageWeight)} " +
				$"fillingWeight: {fillingWeight} " +
				$"roundCount: {roundCount}" +
				$"nextModeTime: {nextModeTime}";
		}
	}
}
