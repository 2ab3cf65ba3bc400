/*
 * Owns the water-sample puzzle's visuals: the result pop-up, drip particles shown while one handle
 * is aligned, and water-flow particles with their camera and image shown at completion. Complete
 * plays the flow sound and particles for completeAnimationDuration seconds, then sets the
 * localized text, plays the success sound, fades the pop-up in and runs its success animation.
 * ToDefault undoes all of this and stops running coroutines.
 */
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectWaterSamplesView : MonoBehaviour
    {
        [SerializeField]
        private MiniGamePopUp popUp;

        [SerializeField]
        private RectTransform waterDrop;

        [SerializeField]
        private RectTransform waterDropTarget;

        [SerializeField]
        private CollectWaterSamplesSound sound;

        [SerializeField]
        private float minDropDelay;

        [SerializeField]
        private float maxDropDelay;

        [SerializeField]
        private float minDropSpeed;

        [SerializeField]
        private float maxDropSpeed;

        [SerializeField]
        private float completeAnimationDuration;

        [SerializeField]
        private I2.Loc.LocalizedString complete;

        [SerializeField]
        private ParticleSystem waterParticles;

        [SerializeField]
        private ParticleSystem waterDropParticles;

        [SerializeField]
        private GameObject particleCamera;

        [SerializeField]
        private GameObject particleImage;

        /// <summary>
        /// Tracks whether the drip particles are playing, so the game's start and stop calls, made
        /// every frame, only act when the state changes.
        /// </summary>
        private bool isDripping;

        public void ToDefault()
        {
            // Because StopWaterDripping checks isDripping, the particles are stopped only if they
            // were started.
            StopAllCoroutines();
            StopWaterDripping();
            popUp.Hide();
            popUp.ClearProgress();
            particleCamera.SetActive(false);
            waterParticles.gameObject.SetActive(false);
            particleImage.SetActive(false);
        }

        /// <summary>
        /// Toggles only the particle camera and image and leaves the water-flow particle object as
        /// it is.
        /// </summary>
        public void SwitchParticles(bool value)
        {
            particleCamera.SetActive(value);
            particleImage.SetActive(value);
        }

        public IEnumerator Complete()
        {
            yield return CompleteAnimation();
            popUp.SetLocalize(complete);
            sound.PlaySuccessSound();
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }

        public void StartWaterDripping()
        {
            if(isDripping == false)
            {
                Debug.Log("StartWaterDripping");
                waterDropParticles.Play();
                isDripping = true;
            }            
        }

        public void StopWaterDripping()
        {
            if (isDripping)
            {
                Debug.Log("StartWaterDripping");
                waterDropParticles.Stop();
                isDripping = false;
            }
        }

        private IEnumerator CompleteAnimation()
        {        
            sound.PlayWaterFlowSound();
            yield return WaterFlow();
        }

        private IEnumerator WaterFlow()
        {
            particleCamera.SetActive(true);
            waterParticles.gameObject.SetActive(true);
            particleImage.SetActive(true);
            yield return new WaitForSeconds(completeAnimationDuration);
        }
    }
}
