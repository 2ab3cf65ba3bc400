/*
 * Fades a looping timer AudioSource in and out, and plays one-shot clips for cell detection and
 * completion on a separate source. PlayTimer and StopTimer each stop any running fade before
 * starting their own. The latest call therefore wins, and its fade continues from whatever volume
 * the source has reached.
 */
using UnityEngine;
using System.Collections;
using ElteVan.Mimicry.Utility;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectTissueSamplesSound : MonoBehaviour
    {
        [SerializeField] private float timerFade = 0.5f;
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioSource timerSource;
        [SerializeField] private AudioClip complete;
        [SerializeField] private AudioClip cellDetected;

        public void ToDefault()
        {
            StopAllCoroutines();
            timerSource.Stop();
            // Volume goes back to 1, so the next EnableTimer plays at full volume and its fade has
            // nothing to change.
            timerSource.volume = 1f;
        }

        public void PlayTimer()
        {
            StopAllCoroutines();
            StartCoroutine(EnableTimer());
        }

        public void StopTimer()
        {
            StopAllCoroutines();
            StartCoroutine(DisableTimer());
        }

        private IEnumerator EnableTimer()
        {
            // Play is skipped if the source is still playing, so a timer restarted during a
            // fade-out keeps its position and fades back up.
            if (!timerSource.isPlaying)
            {
                timerSource.Play();
            }
            yield return FadeSound(1f, timerFade);
        }

        private IEnumerator DisableTimer()
        {
            yield return FadeSound(0f, timerFade);
            // The source stops only once the fade reaches 0; if PlayTimer interrupts the fade,
            // this line never runs.
            timerSource.Stop();
        }

        private IEnumerator FadeSound(float targetValue, float duration)
        {
            // Starts from the current volume, so a fade-in interrupted at 0.4 and then reversed
            // goes from 0.4 down to 0 over timerFade.
            float startValue = timerSource.volume;
            yield return ProgressAnimation.Progress(x => timerSource.volume = x, startValue, targetValue, duration);
        }

        public void PlayComplete()
        {
            audioSource.PlayOneShot(complete);
        }

        public void PlayCellDetected()
        {
            audioSource.PlayOneShot(cellDetected);
        }
    }
}
