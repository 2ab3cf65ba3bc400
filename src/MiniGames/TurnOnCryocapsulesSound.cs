/*
 * Plays the mini game's four sound effects as one-shots on a single AudioSource. Each call can
 * overlap a clip that is still playing.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class TurnOnCryocapsulesSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip successSegmentClip;
        [SerializeField] private AudioClip failClip;
        [SerializeField] private AudioClip successClip;
        [SerializeField] private AudioClip finalClip;

        public void PlaySuccess()
        {
            audioSource.PlayOneShot(successClip);
        }
        
        public void PlaySuccessSegment()
        {
            audioSource.PlayOneShot(successSegmentClip);
        }

        public void PlayFail()
        {
            audioSource.PlayOneShot(failClip);
        }

        /// <summary>
        /// ShowSuccess calls this together with PlaySuccess, and one-shots let both clips sound at
        /// once.
        /// </summary>
        public void PlayFinal()
        {
            audioSource.PlayOneShot(finalClip);
        }
    }
}
