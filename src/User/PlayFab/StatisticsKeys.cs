/*
 * PlayFab statistic names; two are uppercase, while the kill count key is lowercase.
 */
namespace ElteVan.Mimicry.User.PlayFab
{
	public static class StatisticsKeys
	{
		public const string Jeton = "JETON";

		public const string XpSeason = "XP_SEASON";

		public const string HumanHumanKillCount = "human_human_kill_count";
	}
}
