/*
 * Plays the click-order game's clips for completion, failure, any button click and a correct
 * selection, each through PlayOneShot on a single AudioSource so that several can overlap.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class PowerOffRoverSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip success;
        [SerializeField] private AudioClip fail;
        [SerializeField] private AudioClip clickButton;
        [SerializeField] private AudioClip selectButton;

        public void PlayComplete()
        {
            audioSource.PlayOneShot(success);
        }

        public void PlayFail()
        {
            audioSource.PlayOneShot(fail);
        }

        public void PlayButtonClick()
        {
            audioSource.PlayOneShot(clickButton);
        }

        public void PlaySelection()
        {
            audioSource.PlayOneShot(selectButton);
        }
    }
}
