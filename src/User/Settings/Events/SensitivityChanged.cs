/*
 * Valueless signal dispatched by SettingsManager after the sensitivity value is saved.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class SensitivityChanged : IEvent
	{
	}
}
