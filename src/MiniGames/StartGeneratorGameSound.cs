/*
 * Groups the generator puzzle's sounds on one AudioSource; completion and failure each start two
 * one-shot clips at once, which overlap instead of playing in sequence.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace ElteVan.Mimicry.MiniGames
{
    public class StartGeneratorGameSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip complete;
        [SerializeField] private AudioClip generatorComplete;
        [SerializeField] private AudioClip fail;
        [SerializeField] private AudioClip resetGenerator;
        [SerializeField] private AudioClip clickButton;
        
        public void PlayComplete()
        {
            audioSource.PlayOneShot(complete);
            audioSource.PlayOneShot(generatorComplete);
        }

        public void PlayFail()
        {
            audioSource.PlayOneShot(fail);
            audioSource.PlayOneShot(resetGenerator);
        }

        public void PlayClick()
        {
            audioSource.PlayOneShot(clickButton);
        }
    }
}
