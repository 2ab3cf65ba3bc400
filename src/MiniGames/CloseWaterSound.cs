/*
 * Sound for the valve game: the spin loop's volume and pitch follow spin speed, the water loop
 * plays at full volume until it fades, and the completion cue plays as a one-shot on a separate
 * source.
 */
using ElteVan.Mimicry.Utility;
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CloseWaterSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;

        [Header("Spin")]
        [SerializeField] private AudioSource spinSource;
        [SerializeField] private float volumeThreshold = 0.15f;
        [SerializeField] private float maxSpeedVolume;
        [SerializeField] private float maxVolume;

        [SerializeField] private float maxSpeedPitch;
        [SerializeField] private float minPitch;
        [SerializeField] private float maxPitch;

        [Header("Water")]
        [SerializeField] private AudioSource waterSource;

        [Header("Sounds")]
        [SerializeField] private AudioClip completeSound;

        [Space]
        [SerializeField] private float fadeOutDuration = 0.5f;

        public void StartSound()
        {
            spinSource.Play();
            waterSource.Play();
            waterSource.volume = 1f;
        }

        public void StopSound()
        {
            spinSource.Stop();
            waterSource.Stop();
        }

        public void SetSoundBySpeed(float speed)
        {
            // Speeds under volumeThreshold count as zero, which silences the spin loop and sets
            // pitch to minPitch.
            if (speed < volumeThreshold)
            {
                speed = 0f;
            }
            // E.g. maxSpeedVolume 10 and maxVolume 0.8 give volume 0.5 at speed 5 and 0.8 at speed
            // 12. Pitch is not clamped, so speeds beyond maxSpeedPitch push it past maxPitch.
            spinSource.volume = Mathf.Clamp(speed / maxSpeedVolume, 0, maxVolume);
            spinSource.pitch = minPitch + speed / maxSpeedPitch * (maxPitch - minPitch);
        }

        public void PlayComplete()
        {
            audioSource.PlayOneShot(completeSound);
        }

        public IEnumerator WaterFadeOut()
        {
            // Fades from the current volume to zero over fadeOutDuration.
            float start = waterSource.volume;
            yield return ProgressAnimation.Progress(x => waterSource.volume = x, start, 0f, fadeOutDuration);
        }

        public IEnumerator SpinFadeOut()
        {
            float start = spinSource.volume;  
            yield return ProgressAnimation.Progress(x => spinSource.volume = x, start, 0f, fadeOutDuration);
        }
    }
}
