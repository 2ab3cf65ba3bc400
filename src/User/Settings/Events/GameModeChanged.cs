/*
 * Dispatched by SettingsManager only when the stored game mode actually changes, carrying the new
 * mode.
 */
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Game.Modes;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class GameModeChanged : IEvent
	{
		public readonly GameMode gameMode;

		public GameModeChanged(GameMode gameMode) {
			this.gameMode = gameMode;
		}
	}
}
