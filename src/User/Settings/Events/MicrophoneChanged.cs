/*
 * Valueless signal dispatched after the microphone type is saved; VoiceManager reapplies its
 * recorder setup.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class MicrophoneChanged : IEvent
	{

	}
}
