/*
 * Which side a generator button sits on: Left or Right.
 */
namespace ElteVan.Mimicry.MiniGames
{
	public enum GeneratorButtonPosition
	{
		Left,
		Right
	}
}
