using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class CloseWater : BaseActionSubtask
	{
		[SerializeField] private Rotation valve;
		[SerializeField] private GameObject valveInBox;

		protected override void SetState(ActionSubtaskState state)
		{
			valveInBox.SetActive(state != ActionSubtaskState.Done);

			switch (state) {
				case ActionSubtaskState.Disabled:
				case ActionSubtaskState.ToDo:
					valve.gameObject.SetActive(false);
					break;
				case ActionSubtaskState.InProgress:
					valve.gameObject.SetActive(true);
					valve.enabled = true;
					break;
				// Done disables the Rotation but does not change the valve's active flag, so it
				// stays as InProgress left it.
				case ActionSubtaskState.Done:
					valve.enabled = false;
					break;
			}
		}
	}
}
