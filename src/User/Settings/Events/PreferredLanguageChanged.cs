/*
 * Valueless signal dispatched by SettingsManager after the preferred language string is saved.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class PreferredLanguageChanged : IEvent
	{

	}
}
