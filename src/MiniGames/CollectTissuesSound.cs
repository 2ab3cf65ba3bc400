/*
 * Adds a timer AudioSource to SearchingGameSound that fades in when a timer starts and fades out
 * and stops when it ends. PlayTimer and StopTimer each cancel any running fade first, so a fade
 * always continues from the volume the previous one reached.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using ElteVan.Mimicry.Utility;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectTissuesSound : SearchingGameSound
    {
        [SerializeField] private float timerFade = 0.5f;
        [SerializeField] private AudioSource timerSource;

        public void ToDefault()
        {
            StopAllCoroutines();
            timerSource.Stop();
            // Resetting the volume to 1 makes the next fade-in start at full volume.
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
            if (!timerSource.isPlaying)
            {
                // If the source is already playing, it keeps its playback position and only the
                // volume rises again.
                timerSource.Play();
            }
            yield return FadeSound(1f, timerFade);
        }

        private IEnumerator DisableTimer()
        {
            yield return FadeSound(0f, timerFade);
            // The stop runs only if the fade-out completes; a PlayTimer call in the meantime
            // cancels it.
            timerSource.Stop();
        }

        private IEnumerator FadeSound(float targetValue, float duration)
        {
            // The fade starts from the current volume, not from 0 or 1.
            float startValue = timerSource.volume;
            yield return ProgressAnimation.Progress(x => timerSource.volume = x, startValue, targetValue, duration);
        }
    }
}
