/*
 * An event with no data, announcing that a sabotage ended.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Game.Phases.Events
{
	public class SabotageDeactivated : IEvent
	{
		
	}
}
