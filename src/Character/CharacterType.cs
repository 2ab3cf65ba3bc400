/*
 * Splits characters into the two sides, Human or Monster; Human is the zero default.
 */
namespace ElteVan.Mimicry.Character
{
	public enum CharacterType
	{
		Human,
		Monster
	}
}
