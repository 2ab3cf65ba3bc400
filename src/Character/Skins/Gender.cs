/*
 * Two skin genders; Man is zero, so it is the default value.
 */
namespace ElteVan.Mimicry.Character.Skins
{
	public enum Gender
	{
		Man,
		Woman
	}
}
