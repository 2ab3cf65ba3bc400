/*
 * Shows the samples object only when the subtask is Done and hides it in every other state.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class Microscope : BaseActionSubtask
    {
        [SerializeField]
        GameObject samples;

        protected override void SetState(ActionSubtaskState state)
        {
            samples.SetActive(state == ActionSubtaskState.Done);
        }
    }
}
