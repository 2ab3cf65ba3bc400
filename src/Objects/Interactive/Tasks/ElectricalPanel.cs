using System;
using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class ElectricalPanel : BaseActionSubtask
    {
        [SerializeField]
        Switch cover;

        [SerializeField]
        MaterialSetter lampSetter;

        protected override void SetState(ActionSubtaskState state)
        {
            switch (state)
            {
                case ActionSubtaskState.Disabled:
                {
                    lampSetter.SetMaterial(MaterialManager.offLight);
                    cover.CloseForced();
                    break;
                }
                case ActionSubtaskState.ToDo:
                {
                    lampSetter.SetMaterial(MaterialManager.redLight);
                    cover.CloseForced();
                    break;
                }
                case ActionSubtaskState.InProgress:
                {
                    cover.OpenForced();
                    break;
                }
                case ActionSubtaskState.Done:
                {
                    lampSetter.SetMaterial(MaterialManager.greenLight);
                    cover.CloseForced();
                    break;
                }
                default:
                    // Any value outside the four states throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
