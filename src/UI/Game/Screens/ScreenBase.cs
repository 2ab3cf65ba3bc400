/*
 * Base for timed message screens. Enabling one starts a countdown that deactivates it after
 * showTime seconds and dispatches an event that turns off gameplay input for the local character,
 * if one exists. Disabling it drops every subscription that subclasses added to the shared set.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using System.Collections;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Screens
{
    public class ScreenBase : MonoBehaviour
    {
        protected readonly Subscriptions subscriptions = new Subscriptions();

        [SerializeField]
        protected int showTime;
        [SerializeField]
        protected TextMeshProUGUI timer;

        public int ShowTime => showTime;

        protected virtual void OnEnable()
        {
            StartCoroutine(HideAfterTimer());

            SpawnedCharacter character = SpawnManager.Instance.GetLocalCharacter();
            if (character != null)
            {
                EventBus.Dispatch(new GameplayInputChanged(character.GameObject, false));
            }
        }
        private IEnumerator HideAfterTimer()
        {
            // Counts whole seconds down from showTime, so a value of 3 shows 3, 2, 1 and hides
            // after about three seconds. A value of zero or less skips the loop and hides the
            // screen at once from inside OnEnable.
            for (int time = showTime; time > 0; time--)
            {
                timer.text = time.ToString();
                yield return new WaitForSeconds(1f);
            }
            gameObject.SetActive(false);
        }
        protected virtual void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
