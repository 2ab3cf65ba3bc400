/*
 * Hair variants: Hair, Hairless, or HairForHat for wear under hats.
 */
namespace ElteVan.Mimicry.Shop
{
	public enum HairType
	{
		Hair,
		Hairless,
		HairForHat
	}
}
