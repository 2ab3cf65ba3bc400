/*
 * Event that carries the interactable and the action that was performed on it. Both fields are
 * read-only after construction, so handlers see the values the event was raised with.
 */
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Utility.Events;

using Opsive.UltimateCharacterController.Traits;

namespace ElteVan.Mimicry.Objects.Interactive.Events
{
	public class InteractableActionPerformed : IEvent
	{
		public readonly Interactable interactable;
		public readonly InteractableAction action;

		public InteractableActionPerformed(Interactable interactable, InteractableAction action)
		{
			this.interactable = interactable;
			this.action = action;
		}
	}
}
