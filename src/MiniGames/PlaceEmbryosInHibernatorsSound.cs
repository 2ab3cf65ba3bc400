/*
 * Plays the wire game's clips for a connected segment, a failed connection, success and
 * completion, each through PlayOneShot on one AudioSource so that overlapping clips do not cut
 * each other off.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class PlaceEmbryosInHibernatorsSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip successSegmentClip;
        [SerializeField] private AudioClip failClip;
        [SerializeField] private AudioClip successClip;
        [SerializeField] private AudioClip completeClip;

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

        public void PlayComplete()
        {
            audioSource.PlayOneShot(completeClip);
        }
    }
}
