/*
 * Plays one-shot clips for a detected cell and for completion.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class SearchingGameSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip complete;
        [SerializeField] private AudioClip write;
        [SerializeField] private AudioClip cellDetected;

        public void PlayComplete()
        {
            // PlayOneShot lets both clips sound at once, so completion plays them together.
            audioSource.PlayOneShot(complete);
            audioSource.PlayOneShot(write);
        }

        public void PlayCellDetected()
        {
            audioSource.PlayOneShot(cellDetected);
        }
    }
}
