/*
 * The folder in the box appears only once the subtask is Done.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class TakeDocs : BaseActionSubtask
	{
		[SerializeField] private GameObject folderInBox;

		protected override void SetState(ActionSubtaskState state)
		{
			folderInBox.SetActive(state == ActionSubtaskState.Done);
		}
	}
}
