/*
 * Plays the remote control puzzle's sounds on one AudioSource as one-shots, so clips can overlap.
 * PlayFinal is a coroutine that starts the final clip and then waits finalClipDuration seconds,
 * which lets the caller run its next steps after it.
 */
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class SetStationToRemoteControlSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip buttonClickedClip;
        [SerializeField] private AudioClip successSegmentClip;
        [SerializeField] private AudioClip successClip;
        [SerializeField] private AudioClip finalClip;
        /// <summary>
        /// Set by hand to match the final clip; the wait does not read the clip's own length.
        /// </summary>
        [SerializeField] private float finalClipDuration;

        public void PlaySuccess()
        {
            audioSource.PlayOneShot(successClip);
        }
        
        public void PlaySuccessSegment()
        {
            audioSource.PlayOneShot(successSegmentClip);
        }
        
        public void PlayButtonClicked()
        {
            audioSource.PlayOneShot(buttonClickedClip);
        }

        public IEnumerator PlayFinal()
        {
            audioSource.PlayOneShot(finalClip);
            yield return new WaitForSeconds(finalClipDuration);
        }
    }
}
