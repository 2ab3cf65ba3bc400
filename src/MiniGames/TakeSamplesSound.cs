/*
 * Plays one-shot clips for taking a sample and for success, plus a looping box-movement sound. Its
 * volume follows how far a smoothed value lags behind a target. Box movement raises the target,
 * and Update eases soundWave towards it each frame, faster upward than downward. The volume comes
 * from the remaining gap, so each push swells the sound and it fades as the gap closes.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class TakeSamplesSound : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioSource boxAudioSource;
        
        [SerializeField] private AudioClip successClip;
        [SerializeField] private AudioClip takeSampleClip;
        
        [SerializeField] private AudioClip moveBox;

        [SerializeField] private float boxChangeSpeedUp = 12.5f;
        [SerializeField] private float boxChangeSpeedDown = 15f;
        [SerializeField] private float maxDelta = 7.5f;
        [SerializeField] private float targetCorrection = 0.075f;
        
        private float targetSound = 0;
        private float soundWave = 0;
        
        private void Update()
        {
            var delta = targetSound - soundWave;
            // The lerp weight uses boxChangeSpeedUp while rising and boxChangeSpeedDown while
            // falling.
            soundWave = Mathf.Lerp(soundWave, targetSound, Time.deltaTime * (delta > 0 ? boxChangeSpeedUp : boxChangeSpeedDown));
            delta = Mathf.Abs(targetSound - soundWave);
            // The gap is capped at maxDelta and then clamped to 0..1, so a gap of 10 plays at
            // volume 1 and a gap of 0.3 plays at 0.3.
            boxAudioSource.volume = Mathf.Clamp(delta > maxDelta ? maxDelta : delta, 0, 1);
        }
        
        public void Reinitialize()
        {
            boxAudioSource.clip = moveBox;
            targetSound = 0;
            soundWave = 0;
            boxAudioSource.loop = true;
            boxAudioSource.volume = 0;
            boxAudioSource.Play();
        }

        public void ToDefault()
        {
            boxAudioSource.Stop();
        }
        
        public void PlayBoxMovement(float target)
        {
            var diff = targetSound - soundWave;
            // While soundWave is still catching up, a move adds only target * targetCorrection (20
            // becomes 1.5 with the default 0.075), so moves during a swell add far less than the
            // first one.
            targetSound += diff > 0 ? target * targetCorrection : target;
        }
        public void PlaySuccess()
        {
            audioSource.PlayOneShot(successClip);
        }
        public void PlayTakeSample()
        {
            audioSource.PlayOneShot(takeSampleClip);
        }
    }
}
