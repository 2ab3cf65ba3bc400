/*
 * Mini-game model exposing its marker and Playing flag, with complete and close calls.
 */
namespace ElteVan.Mimicry.MiniGames
{
	public interface IMiniGameModel
	{
		MiniGameMarker GameMarker { get; }

		bool Playing { get; }

		void CompleteGame();

		void CloseGame();
	}
}
