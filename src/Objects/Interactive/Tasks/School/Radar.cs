using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class Radar : BaseActionSubtask
	{
		[SerializeField] private GameObject wire;

		protected override void SetState(ActionSubtaskState state)
		{
			switch (state) {
				case ActionSubtaskState.Disabled:
					wire.SetActive(true);
					break;
				case ActionSubtaskState.ToDo:
					wire.SetActive(false);
					break;
				case ActionSubtaskState.Done:
					wire.SetActive(true);
					break;
				case ActionSubtaskState.InProgress:
					break;
			}
		}
	}
}
