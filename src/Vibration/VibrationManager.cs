/*
 * Plays one haptic vibration at a time, from a VibrationData or a light, medium or heavy impact
 * mapped to the presets asset. Each request first copies the user's vibration setting into the
 * haptics switch and does nothing while haptics are off. The Play coroutine waits out the delay
 * and the vibration's length, then clears the state so the next request can start.
 */
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using Lofelt.NiceVibrations;
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.Vibration
{
    public class VibrationManager : MonoBehaviour
	{
        [SerializeField]
		private VibrationPresets vibrationDatas;

        private VibrationData currentVibrationData;

		public bool Playing => currentVibrationData != null;

		private Coroutine currentCoroutine;

		public void PlayHeavyVibration()
		{
            PlayVibration(vibrationDatas.Heavy);
        }

		public void PlayMediumVibration()
		{
            PlayVibration(vibrationDatas.Medium);
        }

		public void PlayLightVibration()
		{
			PlayVibration(vibrationDatas.Light);
        }

		public void PlayVibration(VibrationImpact vibrationImpact)
		{
            switch (vibrationImpact)
            {
				case VibrationImpact.None:
					break;
				case VibrationImpact.Light:
					PlayLightVibration();
					break;
				case VibrationImpact.Medium:
					PlayMediumVibration();
					break;
				case VibrationImpact.Heavy:
					PlayHeavyVibration();
					break;
				default:
					break;
			}
        }

        public void PlayVibration(VibrationData vibrationData)
        {
			if (HapticController.hapticsEnabled != SettingsManager.Instance.Vibration)
			{
				HapticController.hapticsEnabled = SettingsManager.Instance.Vibration;
			}
			
			if (HapticController.hapticsEnabled) 
			{
	            void StartVibration()
	            {
					currentVibrationData = vibrationData;
	                currentCoroutine = StartCoroutine(Play(vibrationData));
	            }

	            if (!Playing)
	            {
	                StartVibration();
					return;
	            }

	            // With priority 1 playing, a new priority 1 request is dropped and a priority 2
	            // request stops the old coroutine and starts at once.
	            if (vibrationData.Priority > currentVibrationData.Priority)
	            {
	                CoroutineUtils.StopCoroutine(ref currentCoroutine, this);
	                StartVibration();
	            }
			}
        }

		public void StopCurrentVibration()
        {		
            // Clearing the data here lets the next request start regardless of priority.
            currentVibrationData = null;
            CoroutineUtils.StopCoroutine(ref currentCoroutine, this);
			HapticController.Stop();
        }

		private IEnumerator Play(VibrationData vibrationData)
		{
			if (vibrationData.PlayDelayed)
			{
				yield return new WaitForSeconds(vibrationData.DelayTime);
			}

			if (vibrationData.UsePreset)
			{
				HapticPatterns.PlayPreset(vibrationData.PresetType);

				// Preset patterns carry no length here, so the asset's PresetDefaultDuration is
				// used as the time the slot stays busy.
				yield return new WaitForSeconds(vibrationDatas.PresetDefaultDuration);
			}
			else
			{
				HapticPatterns.PlayConstant(vibrationData.VibrationDataConstants.Amplitude, vibrationData.VibrationDataConstants.Frequency, vibrationData.VibrationDataConstants.Duration);
			
				// Duration feeds both PlayConstant and this wait, so it counts in seconds.
				yield return new WaitForSeconds(vibrationData.VibrationDataConstants.Duration);
			}

			currentVibrationData = null;
			currentCoroutine = null;
			HapticController.Stop();
		}
    }
}
