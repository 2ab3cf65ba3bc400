using System.Collections;
using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.Space
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class Defence : BaseActionSubtask
    {
        [SerializeField]
        Switch[] panels;

        [SerializeField]
        Switch handle;

        [SerializeField]
        GameObject card;

        [SerializeField]
        GameObject cardInBox;

        [SerializeField]
        MaterialSetter lampSetter;

        [SerializeField]
        Material matLight;

        [SerializeField]
        Material matLightSmall;

        protected override void SetState(ActionSubtaskState state)
        {
            cardInBox.SetActive(state != ActionSubtaskState.Done);
            card.SetActive(state == ActionSubtaskState.Done);
            // Reopening the handle on each state change means the Done sequence always starts from
            // an open handle.
            handle.OpenSilently();
            switch (state)
            {
                case ActionSubtaskState.Disabled:
                {
                    lampSetter.SetMaterial(matLightSmall);
                    // Panels are opened while hidden, so each one closes visibly when shown during
                    // the Done sequence.
                    panels.ForEach(x =>
                    {
                        x.OpenSilently();
                        x.gameObject.SetActive(false);
                    });
                    break;
                }
                case ActionSubtaskState.Done:
                {
                    StartCoroutine(DoneRoutine());
                    break;
                }
            }
        }

        /// <summary>
        /// Each step waits for CLOSED before the next. With three panels, the handle closes, the
        /// light changes, then panel one, two and three close one after another in array order.
        /// </summary>
        IEnumerator DoneRoutine()
        {
            handle.CloseForced();
            yield return new WaitUntil(() => handle.state == SwitchState.CLOSED);
            lampSetter.SetMaterial(matLight);
            foreach (var panel in panels)
            {
                panel.gameObject.SetActive(true);
                panel.CloseForced();
                yield return new WaitUntil(() => panel.state == SwitchState.CLOSED);
            }
        }
    }
}
