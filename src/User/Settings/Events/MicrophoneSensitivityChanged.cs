/*
 * Valueless signal dispatched after microphone sensitivity is saved; VoiceManager then reapplies
 * recorder settings.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class MicrophoneSensitivityChanged : IEvent
	{

	}
}
