using ElteVan.Mimicry.Utility.Extensions;

using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class Antenna : BaseActionSubtask
	{
		[SerializeField] private GameObject accumulator;
		[SerializeField] private MaterialSetter lampSetter;

		protected override void SetState(ActionSubtaskState state)
		{
			accumulator.SetActive(state == ActionSubtaskState.Done);

			switch (state) {
				case ActionSubtaskState.Disabled:
					lampSetter.SetMaterial(MaterialManager.offLight);
					break;
				case ActionSubtaskState.ToDo:
					lampSetter.SetMaterial(MaterialManager.redLight);
					break;
				case ActionSubtaskState.Done:
					lampSetter.SetMaterial(MaterialManager.greenLight);
					break;
				// InProgress leaves the lamp material as the previous state set it.
				case ActionSubtaskState.InProgress:
					break;
			}
		}
	}
}
