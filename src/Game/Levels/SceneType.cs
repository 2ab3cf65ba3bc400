/*
 * Maps each scene kind to its scene names through SceneName attributes; member names and scene
 * names differ in places, e.g. Menu maps to "UI" and PolarBase to "PolarBaseMap".
 */
using ElteVan.Mimicry.Game.Levels.Attributes;

namespace ElteVan.Mimicry.Game.Levels
{
	public enum SceneType
	{
		[SceneName("Loading")]
		Loading,
		[SceneName("UI")]
		Menu,
		[SceneName("CreateEditMenu")]
		CreateEditMenu,
		[SceneName("CharacterMenu")]
		CharacterMenu,
		[SceneName("ShopMenu")]
		ShopMenu,
		[SceneName("TeamMenuPolarBase")]
		PolarBaseTeamMenu,
		[SceneName("PolarBaseMap")]
		PolarBase,
		[SceneName("TeamMenuSchool")]
		SchoolTeamMenu,
		[SceneName("School")]
		School,
		[SceneName("TeamMenuSpace")]
		SpaceTeamMenu,
		/// <summary>
		/// Space is the only member with two names, SpaceMap and Planets, so the attribute takes
		/// more than one name.
		/// </summary>
		[SceneName("SpaceMap", "Planets")]
		Space
	}
}
