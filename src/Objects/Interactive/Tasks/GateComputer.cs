/*
 * Sets a computer's accumulator object and display from the subtask state. The accumulator is
 * visible only after InProgress. The display shows the off screen when Disabled and the on screen
 * when Done.
 */
using System;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class GateComputer : BaseActionSubtask
    {
        [SerializeField]
        GameObject accumulator;

        [SerializeField]
        MaterialSetter displaySetter;

        protected override void SetState(ActionSubtaskState state)
        {
            switch (state)
            {
                case ActionSubtaskState.Disabled:
                {
                    accumulator.SetActive(false);
                    displaySetter.SetMaterial(MaterialManager.offScreen);
                    break;
                }
                case ActionSubtaskState.ToDo:
                {
                    accumulator.SetActive(false);
                    break;
                }
                case ActionSubtaskState.InProgress:
                {
                    accumulator.SetActive(true);
                    break;
                }
                // Done turns the screen on and does not touch the accumulator, so it stays visible
                // if InProgress came first.
                case ActionSubtaskState.Done:
                {
                    displaySetter.SetMaterial(MaterialManager.onScreen);
                    break;
                }
                // Unknown values throw with the argument's name and value.
                default: throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }
    }
}
