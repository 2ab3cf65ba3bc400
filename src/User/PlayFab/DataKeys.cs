/*
 * String keys for PlayFab data entries, gathered as constants so each key is spelled once; values
 * are lowercase snake_case while the constant names are PascalCase.
 */
namespace ElteVan.Mimicry.User.PlayFab
{
	public static class DataKeys
	{
		public const string MinVersionKey = "min_version";

		public const string GlobalEnabledKey = "global_enabled";

		/// <summary>
		/// Unlike its neighbors, this constant's name has no Key suffix.
		/// </summary>
		public const string CloudScriptRevisions = "cloud_script_revisions";

		public const string AutoKickReporterCountKey = "auto_kick_reporter_count";

		public const string AdsConfigKey = "ads_config";

		public const string RemoteConfigKey = "remote_config";

		public const string MatchmakingConfigKey = "matchmaking_config";

		public const string GameEventHandlerConfigKey = "game_event_handler_config";

		public const string PlayerSkillsKey = "player_skills";
		
		public const string ReferrerKey = "referrer";

		public const string SpecialFlagsKey = "special_flags";
	}
}
