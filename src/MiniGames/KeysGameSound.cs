/*
 * Plays the lock game's sound effects through a single AudioSource. PlayOneShot lets clips overlap
 * instead of cutting each other off, so PlayFail starts the fail and closed clips together.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class KeysGameSound : MonoBehaviour
    {
        /// <summary>
        /// Shared by every effect; one-shot playback leaves the source's assigned clip unchanged.
        /// </summary>
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip complete;
        [SerializeField] private AudioClip opening;
        [SerializeField] private AudioClip fail;
        [SerializeField] private AudioClip closed;
        [SerializeField] private AudioClip grabKey;
        [SerializeField] private AudioClip dropKey;


        public void PlayOpeningLock()
        {
            audioSource.PlayOneShot(opening);
        }

        public void PlayComplete()
        {
            audioSource.PlayOneShot(complete);
        }

        public void PlayFail()
        {
            audioSource.PlayOneShot(fail);
            audioSource.PlayOneShot(closed);
        }

        public void PlayGrabKey()
        {
            audioSource.PlayOneShot(grabKey);
        }

        public void PlayDropKey()
        {
            audioSource.PlayOneShot(dropKey);
        }
    }
}
