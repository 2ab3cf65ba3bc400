/*
 * Requests a sound through the event bus when a Slider, Toggle or Dropdown on the same object
 * changes value. It subscribes half a second of unscaled time after each enable, so value changes
 * made while the UI is being set up stay silent. Only the first control type found is used,
 * checked in the order slider, toggle, dropdown, and slider changes are debounced.
 */
using System.Collections;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.Audio
{
    public class SoundOnValueChange : MonoBehaviour
    {
        [SerializeField]
        private Sound sound;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private const float InitDelay = 0.5f;

        private void OnEnable()
        {
            StartCoroutine(OnEnableRoutine());
        }

        private IEnumerator OnEnableRoutine()
        {
            // A realtime wait, so it still elapses while Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(InitDelay);
            
            if (TryGetComponent<Slider>(out var slider))
            {
                // Slider values change continuously while dragged, so the handler is debounced;
                // toggles and dropdowns change once per click.
                subscriptions.Add(slider.onValueChanged.Subscribe(ActionHelper.Debounce(OnValueChanged)));
            }
            else if (TryGetComponent<Toggle>(out var toggle))
            {
                subscriptions.Add(toggle.onValueChanged.Subscribe(OnValueChanged));
            }
            else if (TryGetComponent<Dropdown>(out var dropDown))
            {
                subscriptions.Add(dropDown.onValueChanged.Subscribe(OnValueChanged));
            }
        }

        private void OnValueChanged()
        {
            EventBus.Dispatch(new Events.SoundRequested(sound));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
