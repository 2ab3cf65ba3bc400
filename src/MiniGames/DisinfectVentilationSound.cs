/*
 * Plays the ventilation game's clips through a single audio source. Every method is a
 * fire-and-forget PlayOneShot except CompleteSound, a coroutine that also waits finalSoundDuration
 * seconds so a caller can wait for it with yield return.
 */
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class DisinfectVentilationSound: MonoBehaviour
    {
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private AudioClip success;
        [SerializeField]
        private AudioClip complete;
        [SerializeField]
        private AudioClip rotateScrew;
        [SerializeField]
        private AudioClip fail;
        [SerializeField]
        private AudioClip grabKey;
        [SerializeField]
        private AudioClip dropKey;
        [SerializeField]
        private float finalSoundDuration;

        public void PlayRotateScrew()
        {
            audioSource.PlayOneShot(rotateScrew);
        }

        public void PlaySuccess()
        {
            audioSource.PlayOneShot(success);
        }

        public void PlayFail()
        {
            audioSource.PlayOneShot(fail);
        }

        public void PlayGrabKey()
        {
            audioSource.PlayOneShot(grabKey);
        }

        public void PlayDropKey()
        {
            audioSource.PlayOneShot(dropKey);
        }

        public IEnumerator CompleteSound()
        {
            audioSource.PlayOneShot(complete);
            yield return new WaitForSeconds(finalSoundDuration);
        }
    }
}
