/*
 * The dirt stays visible until the subtask is Done.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.Space
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class SolarPanel : BaseActionSubtask
	{
		[SerializeField] private GameObject dirt;

		protected override void SetState(ActionSubtaskState state)
		{
			dirt.SetActive(state != ActionSubtaskState.Done);
		}
	}
}
