/*
 * Reward kinds numbered 0 to 5; each has the same value as its same-named RewardConfigType member.
 */
namespace ElteVan.Mimicry.Seasons.Rewards
{
	public enum RewardType
	{
		Silver,
		Gold,
		XpSeason,
		Jeton,
		Chest,
		Skin
	}
}
