/*
 * Single-method contract: SetValue pushes a decimal value into the implementer.
 */
namespace ElteVan.Mimicry.MiniGames
{
	public interface IFillingGameSample
	{
		void SetValue(decimal value);
	}
}
