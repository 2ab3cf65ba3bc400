/*
 * Holds ad placement names as compile-time string constants, so every caller uses one shared
 * spelling per spot instead of repeating literals.
 */
namespace ElteVan.Mimicry.Ads
{
	public static class Placements
	{
		/// <summary>
		/// Each constant's value is the same text as its own name.
		/// </summary>
		public const string CharacterMenu = "CharacterMenu";
		public const string PlayButton = "PlayButton";
		public const string CreateRoomButton = "CreateRoomButton";
		public const string JoinRoomButton = "JoinRoomButton";
		public const string LoadingMenu = "LoadingMenu";
		public const string InvitationCharacterMenu = "InvitationCharacterMenu";
		public const string InvitationTeamMenu = "InvitationTeamMenu";
	}
}
