/*
 * Drives the water-sample puzzle's audio: two looping spin sources whose volume and pitch follow
 * each handle's speed, plus one shared source for one-shot clips. A drop sound plays whenever the
 * trigger reports particles entering it, through an event that is subscribed only while this
 * component is enabled.
 */
using ElteVan.Mimicry.Utility.Extensions;

using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectWaterSamplesSound : MonoBehaviour
    {
        [SerializeField]
        private CollectWaterSamplesTrigger dropTrigger;

        [SerializeField]
        private AudioSource audioSource;

        [SerializeField]
        private AudioSource spinSourceLeft;

        [SerializeField]
        private AudioSource spinSourceRight;

        [SerializeField]
        private AudioClip[] waterDropSounds;

        [SerializeField]
        private AudioClip waterFlowSound;

        [SerializeField]
        private AudioClip successSound;

        [SerializeField]
        private float maxSpeedVolume;

        [SerializeField]
        private float maxVolume;

        [SerializeField]
        private float maxSpeedPitch;

        [SerializeField]
        private float minPitch, maxPitch;

        [SerializeField]
        private float volumeThreshold = 0.15f;

        private void OnEnable()
        {
            dropTrigger.OnParticleCollide += PlayWaterDropSound;
        }

        private void OnDisable()
        {
            dropTrigger.OnParticleCollide -= PlayWaterDropSound;
        }

        public void SetSoundBySpeed(float leftSpeed, float rightSpeed)
        {
            SetSounds(leftSpeed, spinSourceLeft);
            SetSounds(rightSpeed , spinSourceRight);
        }

        public void StartSound()
        {
            spinSourceLeft.Play();
            spinSourceRight.Play();
        }

        public void StopSound()
        {
            spinSourceLeft.Stop();
            spinSourceRight.Stop();
        }

        public void PlayWaterDropSound()
        {
            // One clip is picked from waterDropSounds for each particle hit, so consecutive drops
            // can sound different.
            audioSource.PlayOneShot(waterDropSounds.Random());
        }

        public void PlaySuccessSound()
        {
            audioSource.PlayOneShot(successSound);
        }

        public void PlayWaterFlowSound()
        {
            audioSource.PlayOneShot(waterFlowSound);
        }

        /// <summary>
        /// Speeds below volumeThreshold count as zero, which silences near-still handles and sets
        /// pitch back to minPitch. Volume rises linearly until it is capped at maxVolume; pitch has
        /// no cap. Example: minPitch 1, maxPitch 2, maxSpeedPitch 10 and speed 5 give pitch 1.5.
        /// The caller passes absolute speeds.
        /// </summary>
        private void SetSounds(float speed, AudioSource audioSource)
        {
            if(speed < volumeThreshold) 
            {
                speed = 0;
            }

            audioSource.volume = Mathf.Clamp(speed / maxSpeedVolume, 0, maxVolume);
            audioSource.pitch = minPitch + (speed / maxSpeedPitch * (maxPitch - minPitch));
        }
    }
}
