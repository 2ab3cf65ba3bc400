/*
 * Valueless signal dispatched by SettingsManager after the region string is saved.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class RegionChanged : IEvent { }
}
