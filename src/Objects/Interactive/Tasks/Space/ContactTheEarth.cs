/*
 * Shows the boxed key until the subtask is Done, then the loose key instead. The screen is set off
 * in Disabled and on in Done.
 */
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.Space
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class ContactTheEarth : BaseActionSubtask
    {
        [SerializeField] private GameObject keyInBox;

        [SerializeField] private GameObject key;

        [SerializeField] private MaterialSetter screenSetter;

        [SerializeField] private Material screenOff;

        [SerializeField] private Material screenOn;

        protected override void SetState(ActionSubtaskState state)
        {
            keyInBox.SetActive(state != ActionSubtaskState.Done);
            key.SetActive(state == ActionSubtaskState.Done);
            switch (state)
            {
                case ActionSubtaskState.Disabled:
                    screenSetter.SetMaterial(screenOff);
                    break;

                case ActionSubtaskState.Done:
                    screenSetter.SetMaterial(screenOn);
                    break;
            }
        }
    }
}
