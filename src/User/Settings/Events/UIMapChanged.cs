/*
 * Valueless signal dispatched when the UI map id or any map's element data is saved.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class UIMapChanged : IEvent
	{
	}
}
