/*
 * Mini-game contract: start with a model, toggle the view, and Reset via IResettable.
 */
using ElteVan.Mimicry.Objects;

namespace ElteVan.Mimicry.MiniGames
{
	public interface IMiniGame : IResettable
	{
		void StartGame(IMiniGameModel model);

		void SetActiveView(bool active);
	}
}
