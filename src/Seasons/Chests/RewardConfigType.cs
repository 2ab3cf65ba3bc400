/*
 * Reward config kinds whose values overlap: Gold and Xp both equal 1, then XpSeason 2 through Skin
 * 5, And 6, Or 7.
 */
namespace ElteVan.Mimicry.Seasons.Chests
{
	public enum RewardConfigType
	{
		Silver,
		Gold,
		Xp = 1,
		XpSeason,
		Jeton,
		Chest,
		Skin,
		And = 6,
		Or
	}
}
