/*
 * Each coroutine animates one value with ProgressAnimation.Progress over a set duration, and the
 * game yields on them one after another. FadeIn activates the object before fading and FadeOut
 * deactivates it after; Hide does both at once without animating.
 */
using System.Collections;
using ElteVan.Mimicry.Utility;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    /// <summary>
    /// A mini game's status overlay: a localized label, an optional timed bar and a tick or cross
    /// at the end. The game's coroutines drive it step by step.
    /// </summary>
    public class MiniGamePopUp : MonoBehaviour
    {
        // Inspector

        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private Localize label;

        [SerializeField]
        private Image progressBar;

        [SerializeField]
        private GameObject successIcon;

        [SerializeField]
        private GameObject failIcon;

        /// <summary>
        /// Seconds for FadeIn and FadeOut; completeDuration is the seconds the result icon takes to
        /// grow from nothing to full size.
        /// </summary>
        [SerializeField]
        private float fadeDuration = 0.25f;

        [SerializeField]
        private float completeDuration = 0.5f;

        // Methods

        public void Hide()
        {
            canvasGroup.alpha = 0f;
            gameObject.SetActive(false);
        }

        public void ClearProgress()
        {
            // Resets the bar and hides both icons, so a result from a previous run does not show
            // on the next.
            progressBar.fillAmount = 0f;
            successIcon.SetActive(false);
            failIcon.SetActive(false);
        }

        public void SetLocalize(LocalizedString term)
        {
            label.Term = term.mTerm;
        }

        public IEnumerator FadeIn()
        {
            gameObject.SetActive(true);
            // The fade starts from the current alpha, so a FadeIn after a half-finished FadeOut at
            // 0.4 goes from 0.4 to 1, still over the full fadeDuration.
            yield return ProgressAnimation.Progress(x => canvasGroup.alpha = x, canvasGroup.alpha, 1f, fadeDuration);
        }

        public IEnumerator FadeOut()
        {
            yield return ProgressAnimation.Progress(x => canvasGroup.alpha = x, canvasGroup.alpha, 0f, fadeDuration);
            gameObject.SetActive(false);
        }

        public IEnumerator StartProgress(float seconds)
        {
            // The bar always restarts at 0, whatever it was filled to.
            yield return ProgressAnimation.Progress(x => progressBar.fillAmount = x, 0f, 1f, seconds);
        }

        public IEnumerator StartCompleteAnimation(bool success)
        {
            var icon = success ? successIcon : failIcon;
            icon.SetActive(true);
            yield return ProgressAnimation.Progress(x => icon.transform.localScale = Vector3.one * x, 0f, 1f, completeDuration);
        }
    }
}
