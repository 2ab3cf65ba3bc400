/*
 * Four directions in clockwise order, so Up is 0 through Left at 3.
 */
namespace ElteVan.Mimicry.MiniGames
{
	public enum ConnectionDirection
	{
		Up,
		Right,
		Down,
		Left
	}
}
