/*
 * Plays the mini-game's sound effects as one-shots on a single AudioSource, so overlapping clips
 * play together.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CloseMeteoriteSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip complete;
        [SerializeField] private AudioClip completeInstruction;
        [SerializeField] private AudioClip fail;
        [SerializeField] private AudioClip click;
        [SerializeField] private AudioClip[] rotationClicks;

        private int currentRotationClick;

        public void PlayComplete()
        {
            audioSource.PlayOneShot(complete);
        }

        public void PlayCompleteInstruction()
        {
            audioSource.PlayOneShot(completeInstruction);
        }
        
        public void PlayFail()
        {
            audioSource.PlayOneShot(fail);
        }
        
        public void PlayClick()
        {
            audioSource.PlayOneShot(click);
        }
        
        /// <summary>
        /// Steps through rotationClicks in order and wraps back after the last one. With three
        /// clips, the clicks play clip 0, 1, 2, 0 and so on.
        /// </summary>
        public void PlayRotationClick()
        {
            audioSource.PlayOneShot(rotationClicks[currentRotationClick]);
            currentRotationClick++;

            if (currentRotationClick >= rotationClicks.Length)
            {
                currentRotationClick = 0;
            }
        }
    }
}
