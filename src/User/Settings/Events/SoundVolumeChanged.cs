/*
 * Valueless signal dispatched by SettingsManager after the sounds volume level is saved.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class SoundVolumeChanged : IEvent
	{
	}
}
