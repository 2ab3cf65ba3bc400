/*
 * Dispatched by SettingsManager only when the selected map differs from the stored one, carrying
 * it.
 */
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class SelectedMapChanged : IEvent
	{
		public readonly SceneType map;

		public SelectedMapChanged(SceneType map)
		{
			this.map = map;
		}
	}
}
