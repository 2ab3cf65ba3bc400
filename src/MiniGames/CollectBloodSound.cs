/*
 * One-shot cues for the blood-sample game, all played on one shared AudioSource so they can
 * overlap.
 */
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectBloodSound : MonoBehaviour
    {
        [SerializeField] private AudioClip completeSound;
        [SerializeField] private AudioClip grab;
        [SerializeField] private AudioClip error;
        [SerializeField] private AudioClip restart;
        [SerializeField] private AudioClip owerflow;
        [SerializeField] private AudioClip[] waterDripping;
        [SerializeField] private AudioSource audioSource;

        public void PlayComplete()
        {
            audioSource.PlayOneShot(completeSound);
        }

        public void PlayGrab()
        {
            audioSource.PlayOneShot(grab);
        }

        public void PlayError()
        {
            audioSource.PlayOneShot(error);
        }

        public void PlayRestart()
        {
            audioSource.PlayOneShot(restart);
        }

        public void PlayOwerflow()
        {
            audioSource.PlayOneShot(owerflow);
        }

        public void PlayTransfuse()
        {
            // Each pour plays one clip picked from the dripping set by the Random extension.
            audioSource.PlayOneShot(waterDripping.Random());
        }
    }
}
