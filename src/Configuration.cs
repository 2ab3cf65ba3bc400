/*
 * Holds the match's fixed tuning values: monster mode, an optional forced map, round, player and
 * character counts, phase timings, human speed and boost, and sabotage, stun, mini-game,
 * deathmatch, token and weapon timings. Each field is a static readonly Anti-Cheat obscured type,
 * which keeps the value encoded in memory and is assigned here by implicit conversion from a plain
 * literal.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Monster;

namespace ElteVan.Mimicry
{
    public static class Configuration
	{
		public static readonly ObscuredEnum<MonsterMode> monsterMode = MonsterMode.Random;

		/// <summary>
		/// Nullable, and null here, so no map is forced by this initializer.
		/// </summary>
		public static readonly ObscuredEnum<SceneType>? forceMap = null;

		public static readonly ObscuredInt roundCount = 3;

		public static readonly ObscuredInt minPlayerCount = 3;

		/// <summary>
		/// With maxCharacterCount this gives a range of 5 to 9 characters.
		/// </summary>
		public static readonly ObscuredInt minCharacterCount = 5;

		public static readonly ObscuredInt maxCharacterCount = 9;

		public static readonly ObscuredInt startMatchTime = 6;

		public static readonly ObscuredInt lootPhaseTime = 30;

		public static readonly ObscuredInt lootDeathmatchPhaseTime = 10;

		public static readonly ObscuredInt escapePhaseTime = 60;

		public static readonly ObscuredInt endPhaseTime = 6;

		public static readonly ObscuredInt finalStatisticsTime = 10;

		public static readonly ObscuredFloat humanSpeed = 1.45f;

		public static readonly ObscuredFloat boostSpeedMultiplier = 1.35f;

		public static readonly ObscuredInt boostTime = 6;

		public static readonly ObscuredInt sabotageChargingDuration = 60;

		public static readonly ObscuredInt sabotageActiveDuration = 40;

		public static readonly ObscuredInt sabotagePointPendingDuration = 13;

		public static readonly ObscuredInt stunningDuration = 30;

		public static readonly ObscuredInt miniGameDuration = 30;

		public static readonly ObscuredInt deathmatchDuration = 300;

		public static readonly ObscuredInt monsterTokenTime = 20;

		public static readonly ObscuredInt weaponGenerateTime = 30;
    }
}
