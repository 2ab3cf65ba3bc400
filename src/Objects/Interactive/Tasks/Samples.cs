using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class Samples : BaseActionSubtask
    {
        [SerializeField]
        GameObject samples;

        protected override void SetState(ActionSubtaskState state)
        {
            // Shows the samples object in every state except Done, where it is hidden.
            samples.SetActive(state != ActionSubtaskState.Done);
        }
    }
}
