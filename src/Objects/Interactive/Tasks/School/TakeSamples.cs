/*
 * The samples object is shown only in the Done state.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class TakeSamples : BaseActionSubtask
	{
		[SerializeField] private GameObject samples;

		protected override void SetState(ActionSubtaskState state)
		{
			samples.SetActive(state == ActionSubtaskState.Done);
		}
	}
}
