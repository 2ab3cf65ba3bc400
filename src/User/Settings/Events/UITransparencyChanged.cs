/*
 * Valueless signal dispatched by SettingsManager after the UI transparency value is saved.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class UITransparencyChanged : IEvent
	{
	}
}
