/*
 * Sound for the antenna game: a spin loop whose volume and pitch follow spin speed, a test-button
 * beep pitched by the score, and a success one-shot.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class TurnOnAntennasSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioSource buttonSource;
        [SerializeField] private AudioSource spinSource;
        
        [SerializeField] private AudioClip successSound;
        [SerializeField] private AudioClip buttonSound;

        [SerializeField, Space] private float maxSpeedVolume;
        [SerializeField] private float maxVolume;
        [SerializeField, Space] private float maxSpeedPitch;
        [SerializeField] private float minPitch;
        [SerializeField] private float maxPitch;
        
        [Header("Button Sound")]
        [SerializeField, Space] private float minPitchButton;
        [SerializeField] private float maxPitchButton;

        [SerializeField] private float volumeThreshold = 0.15f;
        
        public void StartSound()
        {
            spinSource.Play();
        }
        public void StopSound()
        {
            spinSource.Stop();
        }
        
        public void SetSoundBySpeed(float speed)
        {
            // Speeds under volumeThreshold count as zero, giving silence at minPitch.
            if (speed < volumeThreshold)
                speed = 0;
            
            // Volume rises linearly up to maxVolume; with maxSpeedVolume 10, a speed of 5 gives
            // 0.5. Pitch is not clamped and keeps rising past maxSpeedPitch.
            spinSource.volume = Mathf.Clamp(speed / maxSpeedVolume, 0, maxVolume);
            spinSource.pitch = minPitch + (speed / maxSpeedPitch) * (maxPitch - minPitch);
        }

        public void PlayComplete()
        {
            audioSource.PlayOneShot(successSound);
        }

        public void PlayButton(float value01)
        {
            // Linear from minPitchButton at 0 to maxPitchButton at 1; values above 1 go beyond
            // maxPitchButton.
            buttonSource.pitch = minPitchButton + (maxPitchButton - minPitchButton) * value01;
            buttonSource.PlayOneShot(buttonSound);
        }
    }
}
