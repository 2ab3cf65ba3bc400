/*
 * Plays the reactor minigame's one-shot sounds through a single audio source.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class StopFusionReactorSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip segmentMove;
        [SerializeField] private AudioClip success;
        [SerializeField] private AudioClip fail;
        [SerializeField] private AudioClip lampSwitch;
        [SerializeField] private AudioClip clock;

        public void PlaySuccessSegment() => audioSource.PlayOneShot(segmentMove);
        public void PlaySuccess() => audioSource.PlayOneShot(success);
        
        /// <summary>
        /// Both clips start together on the same source, so a fail layers the segment-move sound
        /// under the fail clip.
        /// </summary>
        public void PlayFail()
        {
            audioSource.PlayOneShot(fail);
            audioSource.PlayOneShot(segmentMove);
        }
        
        public void PlayLampSwitch() => audioSource.PlayOneShot(lampSwitch);
    }
}
