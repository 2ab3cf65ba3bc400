/*
 * The blood samples stay visible in every state except Done.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class TakeBloodSamples : BaseActionSubtask
	{
		[SerializeField] private GameObject bloodSamples;

		protected override void SetState(ActionSubtaskState state)
		{
			bloodSamples.SetActive(state != ActionSubtaskState.Done);
		}
	}
}
