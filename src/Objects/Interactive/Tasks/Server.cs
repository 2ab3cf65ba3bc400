/*
 * Keeps the server lamps blinking in every state except Done, where Toggle(false) stops the
 * blinking and turns the lamps green.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class Server : BaseActionSubtask
    {
        [SerializeField]
        ServerLampsBlinking lampsBlinking;

        protected override void SetState(ActionSubtaskState state)
        {
            lampsBlinking.Toggle(state != ActionSubtaskState.Done);
        }
    }
}
