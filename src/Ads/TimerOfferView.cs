/*
 * Shows a countdown panel with a reward amount and reports whether the player clicked it. The
 * caller yields on Show, which resets WasClicked, fills the text and slider, activates the object,
 * and drains the slider each frame. It stops when time runs out, the main button sets WasClicked,
 * or the object is deactivated. Hide plays the close animation and deactivates the object
 * afterwards.
 */
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.Ads
{
    public class TimerOfferView : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text countText;
        
        [SerializeField]
        private Slider timerSlider;
        
        [SerializeField]
        private Button button;
        
        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Animator animator;
        
        private readonly Subscriptions _subscriptions = new Subscriptions();
        
        public bool WasClicked { get; private set; }

        private static readonly int close = Animator.StringToHash("Close");

        /// <summary>
        /// Handlers are added on each enable and removed on each disable, so they don't pile up
        /// across showings.
        /// </summary>
        private void OnEnable()
        {
            _subscriptions.Add(button.onClick.Subscribe(() => WasClicked = true))
                .Add(closeButton.onClick.Subscribe(Hide));
        }

        private void OnDisable()
        {
            _subscriptions.UnsubscribeAll();
        }

        public System.Collections.IEnumerator Show(long amount, float duration)
        {
            // Resetting per show keeps a click from an earlier offer from being reported again.
            WasClicked = false;

            countText.text = amount.ToString();

            timerSlider.minValue = 0f;
            timerSlider.maxValue = duration;
            timerSlider.value = duration;

            gameObject.SetActive(true);

            var remaining = duration;

            // The close button only deactivates the object after the close animation, so the
            // countdown keeps running until then.
            while (remaining > 0f && !WasClicked && gameObject.activeSelf)
            {
                remaining -= Time.deltaTime;
                timerSlider.value = Mathf.Max(0f, remaining);
                
                yield return null;
            }

            timerSlider.value = 0f;
            
            // Hide starts a coroutine on this object, which Unity refuses while the object is
            // inactive, so it is skipped if the panel is already hidden.
            if (gameObject.activeSelf)
            {
                Hide();
            }
        }

        public void Hide()
        {
            StartCoroutine(HideDelayed());
        }

        private System.Collections.IEnumerator HideDelayed()
        {
            animator.SetTrigger(close);
            
            // Gives the close animation 0.4 seconds to play before the object is deactivated.
            yield return new WaitForSeconds(0.4f);
            
            gameObject.SetActive(false);
        }
    }
}
