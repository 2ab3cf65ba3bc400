/*
 * Graphics quality tiers from Low to Ultra, with values 0 through 3.
 */
namespace ElteVan.Mimicry.User.Settings
{
	public enum Quality
	{
		Low,
		Medium,
		High,
		Ultra
	}
}
