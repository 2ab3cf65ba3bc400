/*
 * Chest tiers with Free first; Unknown and Opponent follow the tiers at values 7 and 8.
 */
namespace ElteVan.Mimicry.Seasons.Chests
{
	public enum ChestType
	{
		Free,
		Bronze,
		Silver,
		Gold,
		Platinum,
		Emerald,
		Ruby,
		Unknown,
		Opponent
	}
}
