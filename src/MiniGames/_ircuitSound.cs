/*
 * Plays the circuit game's three clips as one-shots on a single AudioSource, so they can overlap.
 * CloseCircuit plays rotate on each turn, transformer when completion is reported, and complete
 * after exitTime.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class СircuitSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip complete;
        [SerializeField] private AudioClip transformer;
        [SerializeField] private AudioClip rotate;

        public void PlayComplete()
        {
            audioSource.PlayOneShot(complete);
        }

        public void PlayTransformer()
        {
            audioSource.PlayOneShot(transformer);
        }

        public void PlayRotateElement()
        {
            audioSource.PlayOneShot(rotate);
        }
    }
}
