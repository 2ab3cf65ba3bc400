/*
 * Done moves the dynamite from the suitcase to its placed position; exactly one of the two objects
 * is active in every state.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class MineSchool : BaseActionSubtask
	{
		[SerializeField] private GameObject dynamite;
		[SerializeField] private GameObject dynamiteInSuitcase;

		protected override void SetState(ActionSubtaskState state)
		{
			dynamite.SetActive(state == ActionSubtaskState.Done);
			dynamiteInSuitcase.SetActive(state != ActionSubtaskState.Done);
		}
	}
}
