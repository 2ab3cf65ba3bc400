/*
 * Shows the analyzes object in every state except Done, where it is hidden.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.Space
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class CrewAnalyze : BaseActionSubtask
    {
        [SerializeField]
        GameObject analyzes;

        protected override void SetState(ActionSubtaskState state)
        {
            analyzes.SetActive(state != ActionSubtaskState.Done);
        }
    }
}
