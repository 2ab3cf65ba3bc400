#nullable enable

using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.Space
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class FusionReactor : BaseActionSubtask
    {
        [SerializeField] private Switch kernel;

        [SerializeField] private GameObject kernelInBox;

        [SerializeField] private MaterialSetter screenSetter;

        protected override void SetState(ActionSubtaskState state)
        {
            kernelInBox.SetActive(state != ActionSubtaskState.Done);
            switch (state)
            {
                case ActionSubtaskState.Disabled or ActionSubtaskState.ToDo:
                {
                    kernel.gameObject.SetActive(false);
                    // The kernel is opened silently while hidden, so CloseForced in Done starts
                    // from an open kernel.
                    kernel.OpenSilently();
                    screenSetter.SetMaterial(MaterialManager.greenLight);
                    break;
                }
                case ActionSubtaskState.InProgress:
                    break;
                case ActionSubtaskState.Done:
                    kernel.gameObject.SetActive(true);
                    kernel.CloseForced();
                    screenSetter.SetMaterial(MaterialManager.redLight);
                    break;
            }
        }
    }
}
