/*
 * Presents the tissue-sample game: a circular progress ring that scales in and out, a row of
 * counter images, and a pop-up for the end. Its coroutine methods wrap the ring's and the pop-up's
 * own animations so callers can yield on them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using I2.Loc;
using ElteVan.Mimicry.Utility;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectTissueSamplesView : MonoBehaviour
    {
        [SerializeField] private float scaleSpeed = 1f;
        [SerializeField] private float grabSpeed = 1f;
        [SerializeField] private CircleProgress progress;
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private Image[] counterImages;
        [SerializeField] private Sprite spriteON;
        [SerializeField] private Sprite spriteOFF;

        public void ToDefault()
        {
            popUp.Hide();
            popUp.ClearProgress();
            // A scale of zero hides the ring until Show scales it up.
            progress.transform.localScale = Vector3.zero;
            progress.ClearProgress();
            foreach (Image image in counterImages)
            {
                image.sprite = spriteOFF;
            }
        }

        public void SetCounter(int count)
        {
            // A count above the number of images is clamped and logged. With 4 images, a count of
            // 2 lights the first two and leaves the other two off.
            if (count > counterImages.Length)
            {
                count = counterImages.Length;
                Debug.LogError("Count cant be greater than max value");
            }

            for (int i = 1; i <= counterImages.Length; i++)
            {
                counterImages[i - 1].sprite = (i <= count) ? spriteON : spriteOFF;
            }
        }

        public IEnumerator Show()
        {
            // Starts from the current x scale, so a Show that interrupts a Hide continues from
            // where the Hide stopped. The change moves at scaleSpeed rather than over a fixed
            // duration.
            yield return SetScale(progress.transform.localScale.x, 1f);
        }

        public IEnumerator Hide()
        {
            yield return SetScale(progress.transform.localScale.x, 0f);
        }

        public IEnumerator RemoveProgress()
        {
            yield return progress.RemoveProgress(0.5f);
        }

        public IEnumerator StartProgress(System.Action<float> action, float duration)
        {
            yield return progress.StartProgress(action, duration);
        }

        public IEnumerator StartCompleteAnimation(bool completed)
        {
            yield return progress.StartCompleteAnimation(completed);
            // Once the complete animation finishes, the ring's animation is switched off.
            progress.SetActiveAnimation(false);
        }

        public IEnumerator ExitAnimation(LocalizedString term)
        {
            popUp.SetLocalize(term);
            // The term is set before the fade-in, so the pop-up shows the right text from its
            // first visible frame.
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }

        private IEnumerator SetScale(float startScale, float targetScale)
        {
            yield return ProgressAnimation.ProgressBySpeed(x => progress.transform.localScale = Vector3.one * x, startScale, targetScale, scaleSpeed);
        }
    }
}
