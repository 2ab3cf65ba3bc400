/*
 * Dispatched by SettingsManager after the deathmatch auto-fire setting is saved, carrying the new
 * value.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class AutoFireDeathmatchChanged : IEvent
	{
		public readonly bool value;

		public AutoFireDeathmatchChanged(bool value)
		{
			this.value = value;
		}
	}
}
