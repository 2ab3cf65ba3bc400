using System;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class SafetySystemComputer : BaseActionSubtask
    {
        [SerializeField]
        GameObject card;

        [SerializeField]
        MaterialSetter displaySetter;

        protected override void SetState(ActionSubtaskState state)
        {
            switch (state)
            {
                case ActionSubtaskState.Disabled:
                {
                    card.SetActive(false);
                    displaySetter.SetMaterial(MaterialManager.offScreen);
                    break;
                }
                // Card visibility is left as it was, so after Disabled the card stays hidden.
                case ActionSubtaskState.ToDo:
                {
                    displaySetter.SetMaterial(MaterialManager.enabledSafetyScreen);
                    break;
                }
                case ActionSubtaskState.Done:
                {
                    card.SetActive(true);
                    displaySetter.SetMaterial(MaterialManager.disabledSafetyScreen);
                    break;
                }
                case ActionSubtaskState.InProgress:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
