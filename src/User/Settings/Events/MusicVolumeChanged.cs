/*
 * Valueless signal dispatched by SettingsManager after the music volume level is saved.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class MusicVolumeChanged : IEvent
	{

	}
}
