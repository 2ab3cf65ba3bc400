/*
 * Swaps the empty test tube for the full one when the subtask is Done; exactly one of them is
 * active in every state.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class TakeTissuesSamples : BaseActionSubtask
	{
		[SerializeField] private GameObject testTubeEmpty;
		[SerializeField] private GameObject testTubeFull;

		protected override void SetState(ActionSubtaskState state)
		{
			testTubeEmpty.SetActive(state != ActionSubtaskState.Done);
			testTubeFull.SetActive(state == ActionSubtaskState.Done);
		}
	}
}
