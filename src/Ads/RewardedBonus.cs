/*
 * Lists what a rewarded ad can grant; None is zero, the enum's default value.
 */
namespace ElteVan.Mimicry.Ads
{
	public enum RewardedBonus
	{
		None,
		AddSilverCoins
	}
}
