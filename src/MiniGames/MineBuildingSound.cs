using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    /// <summary>
    /// Plays the keypad clips as one-shots on a shared source so overlapping sounds do not cut each
    /// other off.
    /// </summary>
    public class MineBuildingSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip successSound;
        [SerializeField] private AudioClip failSound;
        [SerializeField] private AudioClip activationSound;
        [SerializeField] private AudioClip buttonSound;

        public void PlaySuccessSound()
        {
            audioSource.PlayOneShot(successSound);
        }
        
        public void PlayFailSound()
        {
            audioSource.PlayOneShot(failSound);
        }

        public void PlayActivationSound()
        {
            audioSource.PlayOneShot(activationSound);
        }

        public void PlayButtonSound()
        {
            audioSource.PlayOneShot(buttonSound);
        }
    }
}
