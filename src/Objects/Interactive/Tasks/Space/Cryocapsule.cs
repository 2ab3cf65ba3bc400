#nullable enable

using System.Collections;
using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.Space
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class Cryocapsule : BaseActionSubtask
    {
        [SerializeField] private Switch sphere;

        [SerializeField] private GameObject sphereInBox;

        [SerializeField] private MaterialSetter capsuleSetter;

        [SerializeField] private Material matLight;

        [SerializeField] private Material matLightSmall;

        protected override void SetState(ActionSubtaskState state)
        {
            sphereInBox.SetActive(state != ActionSubtaskState.Done);
            switch (state)
            {
                case ActionSubtaskState.Disabled or ActionSubtaskState.ToDo:
                {
                    sphere.gameObject.SetActive(false);
                    capsuleSetter.SetMaterial(matLightSmall);
                    break;
                }
                case ActionSubtaskState.InProgress:
                    break;
                case ActionSubtaskState.Done:
                {
                    StartCoroutine(DoneRoutine());
                    break;
                }
            }
        }

        IEnumerator DoneRoutine()
        {
            sphere.gameObject.SetActive(true);
            sphere.CloseForced();
            // The light changes only after the switch reports CLOSED; until then the coroutine
            // keeps waiting.
            yield return new WaitUntil(() => sphere.state == SwitchState.CLOSED);
            capsuleSetter.SetMaterial(matLight);
        }
    }
}
