/*
 * Plays the runner game's audio: one-shot success and fail clips on one source, and a background
 * loop on another whose volume fades over fadeDuration seconds. ToDefault cancels fades and mutes
 * the background, so the next PlayBackground fades in from 0.
 */
using System.Collections;

using ElteVan.Mimicry.Utility;

using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class ContactEarthSound : MonoBehaviour
    {
        [SerializeField]
        private AudioSource audioSource;

        [SerializeField]
        private AudioSource backgroundSource;

        [SerializeField]
        private AudioClip success;

        [SerializeField]
        private AudioClip fail;

        [SerializeField]
        private float fadeDuration;

        public void ToDefault()
        {
            StopAllCoroutines();
            backgroundSource.volume = 0;
        }

        public void PlayBackground()
        {
            backgroundSource.Play();
            StartCoroutine(Fade(1));
        }

        public void StopBackground()
        {
            StartCoroutine(Stop());
        }

        public void PlayComplete()
        {
            audioSource.PlayOneShot(success);
        }

        public void PlayFail()
        {
            audioSource.PlayOneShot(fail);
        }

        /// <summary>
        /// Fades to 0 from the current volume and only then stops the source, so the loop does not
        /// cut off abruptly.
        /// </summary>
        private IEnumerator Stop()
        {
            yield return Fade(0);
            backgroundSource.Stop();
        }

        private IEnumerator Fade(float targetValue)
        {
            // The start level is read when the coroutine begins, so a fade continues from whatever
            // volume the source has at that moment.
            var startValue = backgroundSource.volume;

            yield return ProgressAnimation.Progress(x =>
            {
                backgroundSource.volume = x;
            },
            startValue,
            targetValue,
            fadeDuration);
        }
    }
}
