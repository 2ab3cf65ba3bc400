/*
 * Handles the film minigame's audio: a spin source whose volume and pitch follow the tape speed,
 * and a second source for the final and success one-shots. SetSoundBySpeed only sets target
 * values. Update eases the spin source toward those targets while updating is on, which is between
 * StartSound and StopSound.
 */
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class TakeFilmsSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioSource spinSource;
        [SerializeField] private AudioClip finalSound;
        [SerializeField] private AudioClip successClip;
        [SerializeField] private float finalSoundDuration;
        [Header("Spin Sound Options")]
        [SerializeField] private float volumeThreshold = 0.15f;
        [SerializeField] private float maxSpeedVolume;
        [SerializeField] private float maxVolume;
        [SerializeField] private float maxSpeedPitch;
        [SerializeField] private float minPitch;
        [SerializeField] private float maxPitch;
        [SerializeField] private float changeSoundSpeed;
        private bool updateSound;
        private float pitchTargetValue;
        private float volumeTargetValue;

        private void Update()
        {
            if (updateSound)
            {
                // Lerping by changeSoundSpeed times deltaTime closes a fraction of the remaining
                // gap each frame. With a factor of 0.1, volume moving from 0 toward 1 goes to 0.1,
                // then 0.19.
                var currentVolume = Mathf.Lerp(spinSource.volume, volumeTargetValue, changeSoundSpeed * Time.deltaTime);
                var currentPitch = Mathf.Lerp(spinSource.pitch, pitchTargetValue, changeSoundSpeed * Time.deltaTime);
                spinSource.volume = currentVolume;
                spinSource.pitch = currentPitch;
            }
        }
        
        public void StartSound()
        {
            spinSource.Play();
            updateSound = true;
        }
        
        public void StopSound()
        {
            spinSource.Stop();
            updateSound = false;
        }
        
        public void SetSoundBySpeed(float speed)
        {
            // Speeds below the threshold count as zero, which sends volume toward 0 and pitch
            // toward minPitch.
            if (speed < volumeThreshold)
            {
                speed = 0;
            }
            // Volume rises linearly and is capped at maxVolume; with maxSpeedVolume 2, speed 1
            // gives 0.5.
            volumeTargetValue = Mathf.Clamp(speed / maxSpeedVolume, 0, maxVolume);
            // Pitch is not clamped, so speeds above maxSpeedPitch push it past maxPitch. With min
            // 1, max 2 and maxSpeedPitch 4, speed 2 gives 1.5.
            pitchTargetValue = minPitch + (speed / maxSpeedPitch) * (maxPitch - minPitch);
        }
        
        public void PlaySuccessSound()
        {
            audioSource.PlayOneShot(successClip);
        }
        
        public IEnumerator CompleteSound()
        {
            audioSource.PlayOneShot(finalSound);
            // The caller's yield waits for finalSoundDuration, not for the clip's actual length.
            yield return new WaitForSeconds(finalSoundDuration);
        }
    }
}
