/*
 * Plays the copy game's one-shot sounds on one source: grab and drop while dragging, an error when
 * the target is overfilled, and two clips at completion that overlap because PlayOneShot does not
 * interrupt earlier shots.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CopyDataGameSound : MonoBehaviour
    {
        [SerializeField]
        private AudioSource audioSource;

        [SerializeField]
        private AudioClip completeSound;

        [SerializeField]
        private AudioClip writeToDisk;

        [SerializeField]
        private AudioClip dropFile;

        [SerializeField]
        private AudioClip grabFile;

        [SerializeField]
        private AudioClip error;

        public void PlayComplete()
        {
            audioSource.PlayOneShot(completeSound);
            audioSource.PlayOneShot(writeToDisk);
        }

        public void PlayDropFile()
        {
            audioSource.PlayOneShot(dropFile);
        }

        public void PlayGrabFile()
        {
            audioSource.PlayOneShot(grabFile);
        }

        public void PlayError()
        {
            audioSource.PlayOneShot(error);
        }
    }
}
