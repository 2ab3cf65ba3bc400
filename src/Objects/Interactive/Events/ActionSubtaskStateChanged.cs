/*
 * Event that pairs an action subtask location with the state it has changed to; both values are
 * set once, at construction.
 */
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Objects.Interactive.Events
{
	public class ActionSubtaskStateChanged : IEvent
	{
		public readonly ActionSubtaskLocation location;
		public readonly ActionSubtaskState state;

		public ActionSubtaskStateChanged(ActionSubtaskLocation location, ActionSubtaskState state)
		{
			this.location = location;
			this.state = state;
		}
	}
}
