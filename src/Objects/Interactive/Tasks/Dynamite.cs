/*
 * Shows the dynamite object only while the subtask is Done and hides it in every other state.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class Dynamite : BaseActionSubtask
    {
        [SerializeField]
        GameObject dynamite;

        protected override void SetState(ActionSubtaskState state)
        {
            dynamite.SetActive(state == ActionSubtaskState.Done);
        }
    }
}
