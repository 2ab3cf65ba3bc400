/*
 * Shows the plantInBox object only when the subtask is Done and hides it in every other state.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.Space
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class ExperimentalPlant : BaseActionSubtask
    {
        [SerializeField]
        GameObject plantInBox;

        protected override void SetState(ActionSubtaskState state)
        {
            plantInBox.SetActive(state == ActionSubtaskState.Done);
        }
    }
}
