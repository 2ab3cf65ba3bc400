/*
 * Dispatched by SettingsManager after the auto-aim setting is saved, carrying the new value.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class AutoAimChanged : IEvent
	{
		public readonly bool active;

		public AutoAimChanged(bool active)
		{
			this.active = active;
		}
	}
}
