/*
 * Shows the hibernator subtask. The jar in the box is hidden once the subtask is Done. Disabled
 * and Done force the door closed and stop every gas system. InProgress opens the door and starts
 * the gas.
 */
using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.Utility.Extensions;

using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.Space
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class Hibernator : BaseActionSubtask
	{
		[SerializeField] private Switch hibernatorDoor;
		[SerializeField] private GameObject jarInBox;
		[SerializeField] private ParticleSystem[] gasSystems;

		protected override void SetState(ActionSubtaskState state)
		{
			jarInBox.SetActive(state != ActionSubtaskState.Done);

			switch (state) {
				case ActionSubtaskState.Disabled:
				case ActionSubtaskState.Done:
					hibernatorDoor.CloseForced();
					gasSystems.ForEach(x => x.Stop());
					break;
				case ActionSubtaskState.InProgress:
					// Opening happens only from a fully CLOSED door, so repeated InProgress calls
					// do not reopen the door or restart the gas.
					if (hibernatorDoor.state == SwitchState.CLOSED) {
						hibernatorDoor.OpenForced();
						gasSystems.ForEach(x => x.Play());
					}

					break;
				case ActionSubtaskState.ToDo:
					break;
			}
		}
	}
}
