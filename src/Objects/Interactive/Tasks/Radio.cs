using System;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class Radio : BaseActionSubtask
    {
        [SerializeField]
        MaterialSetter lampSetter;

        protected override void SetState(ActionSubtaskState state)
        {
            switch (state)
            {
                case ActionSubtaskState.Disabled:
                {
                    lampSetter.SetMaterial(MaterialManager.offLight);
                    break;
                }
                case ActionSubtaskState.ToDo:
                {
                    lampSetter.SetMaterial(MaterialManager.redLight);
                    break;
                }
                case ActionSubtaskState.Done:
                {
                    lampSetter.SetMaterial(MaterialManager.greenLight);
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
