/*
 * Shows a time-limited gold offer with a once-per-second countdown and hides itself when the offer
 * runs out or is cleared. SetOffer replaces the offer and restarts the timer coroutine. The click
 * subscription hands the currently stored offer to its handler.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class OfferButton : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text timerText;
        [SerializeField]
        private Button offerButton;

        private GoldOffer offer;
        private Coroutine timerRoutine;

        public void SetOffer(GoldOffer value)
        {
            offer = value;

            // Any running countdown is stopped first so two coroutines never tick the same text.
            if (timerRoutine != null)
            {
                StopCoroutine(timerRoutine);
            }

            if (value != null)
            {
                gameObject.SetActive(true);
                // Activation comes before StartCoroutine, because Unity does not start coroutines
                // on an inactive object.
                timerRoutine = StartCoroutine(TimerRoutine());
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private IEnumerator TimerRoutine()
        {
            TimeSpan remains = TimeSpan.FromSeconds(this.offer.RemainingSeconds);
            this.timerText.text = remains.ToTimerString();

            while (remains > TimeSpan.Zero)
            {
                yield return new WaitForSecondsRealtime(1f);
                // The offer's own RemainingSeconds counts down alongside the local span, so the
                // offer object reflects the time left. With 3 seconds remaining, there are three
                // real-time one-second waits before the object hides.
                this.offer.RemainingSeconds--;
                remains -= TimeSpan.FromSeconds(1d);
                this.timerText.text = remains.ToTimerString();
            }

            gameObject.SetActive(false);
        }

        public ISubscription OnClick(Func<GoldOffer, Task> handler)
        {
            // The lambda reads offer at click time, so the handler receives whatever SetOffer last
            // stored.
            return offerButton.onClick.Subscribe(() => handler(this.offer));
        }
    }
}
