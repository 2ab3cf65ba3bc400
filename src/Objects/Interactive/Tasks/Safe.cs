/*
 * Forces the safe door open when the subtask is Done and closed in every other state, including
 * the Disabled set on enable.
 */
using ElteVan.Mimicry.Objects.Doors;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class Safe : BaseActionSubtask
    {
        [SerializeField]
        Switch door;

        protected override void SetState(ActionSubtaskState state)
        {
            if (state == ActionSubtaskState.Done)
                door.OpenForced();
            else
                door.CloseForced();
        }
    }
}
