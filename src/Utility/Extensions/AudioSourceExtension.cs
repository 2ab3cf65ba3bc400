/*
 * Plays clips on a Unity AudioSource and turns the end of playback into an awaitable Task. The
 * Task comes from a coroutine, run on a MonoBehaviour the caller supplies, that polls isPlaying
 * once per frame.
 */
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class AudioSourceExtension
    {
        public static void PlayIfExists(this AudioSource audioSource, AudioClip clip, bool loop = false)
        {
            // A null clip is skipped, and the source keeps its current clip and playback state.
            if (clip != null) {
                audioSource.Play(clip, loop);
            }
        }

        public static void Play(this AudioSource audioSource, AudioClip clip, bool loop)
        {
            audioSource.clip = clip;
            audioSource.loop = loop;
            audioSource.Play();
        }

        /// <summary>
        /// A looping clip keeps isPlaying true, so the Task completes only once the clip is
        /// stopped. If the provider's coroutines stop, for example because it is disabled or
        /// destroyed, the Task stays pending.
        /// </summary>
        public static Task WaitForEnd(this AudioSource audioSource, MonoBehaviour coroutineProvider)
        {
            var promise = new TaskCompletionSource<bool>();
            coroutineProvider.StartCoroutine(WaitForEndRoutine(audioSource, promise));
            return promise.Task;
        }

        private static IEnumerator WaitForEndRoutine(AudioSource audioSource, TaskCompletionSource<bool> promise)
        {
            // The first check runs inside StartCoroutine, so a source that is not playing
            // completes the Task before WaitForEnd returns.
            while (audioSource.isPlaying) {
                yield return null;
            }

            promise.SetResult(true);
        }
    }
}
