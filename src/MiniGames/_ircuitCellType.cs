/*
 * Circuit cell kinds Default, Start and Finish; the type name begins with a Cyrillic С, not a
 * Latin C.
 */
namespace ElteVan.Mimicry.MiniGames
{
	public enum СircuitCellType
	{
		Default,
		Start,
		Finish
	}
}
