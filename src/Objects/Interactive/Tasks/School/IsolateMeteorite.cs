using ElteVan.Mimicry.Objects.Doors;

using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class IsolateMeteorite : BaseActionSubtask
	{
		[SerializeField] private Switch door;
		[SerializeField] private Rotation handle;

		protected override void SetState(ActionSubtaskState state)
		{
			switch (state) {
				case ActionSubtaskState.Disabled:
					handle.gameObject.SetActive(false);
					door.CloseSilently();
					break;
				case ActionSubtaskState.ToDo:
					handle.gameObject.SetActive(false);
					door.OpenSilently();
					break;
				case ActionSubtaskState.InProgress:
					handle.gameObject.SetActive(true);
					handle.enabled = true;
					break;
				// The handle is disabled but left active, so it stays visible as InProgress left
				// it.
				case ActionSubtaskState.Done:
					handle.enabled = false;
					door.CloseForced();
					break;
			}
		}
	}
}
