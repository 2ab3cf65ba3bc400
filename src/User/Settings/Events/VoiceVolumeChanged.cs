/*
 * Valueless signal dispatched by SettingsManager after the voice volume level is saved.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class VoiceVolumeChanged : IEvent
	{

	}
}
