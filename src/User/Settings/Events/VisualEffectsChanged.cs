/*
 * Dispatched by SettingsManager after the visual effects toggle is saved, carrying the new state.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class VisualEffectsChanged : IEvent
	{
		public readonly bool enabled;

		public VisualEffectsChanged(bool enabled)
		{
			this.enabled = enabled;
		}
	}
}
