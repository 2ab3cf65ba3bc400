/*
 * Drives a haptics test screen: a dropdown and toggle choose a preset, three sliders set constant
 * amplitude, frequency and duration, and PlayConstraintsVibration packs the current UI state into
 * a VibrationData for the VibrationManager. Awake must run Initialize on each nested helper before
 * the UI is used, because that fills the dropdown and wires the listeners. Load goes the other way
 * and pushes a saved VibrationData back into the controls.
 */
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Vibration;
using Lofelt.NiceVibrations;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Lofelt.NiceVibrations.HapticPatterns;

namespace Temp
{
    public class TestVibration : MonoBehaviour
    {
        [SerializeField]
        private VibrationPresets vibrationDatas;

        [SerializeField]
        private VibrationManager vibration;

        // Preset

        [SerializeField]
        private Preset preset;

        // Constraint

        [SerializeField]
        private ConstraintSlider amplitude;

        [SerializeField]
        private ConstraintSlider frequency;

        [SerializeField]
        private ConstraintSlider duration;

        private void Awake()
        {
            // VibrationManager copies this setting into the haptics switch on every play, so
            // forcing it on keeps test vibrations from being skipped.
            SettingsManager.Instance.Vibration = true;

            preset.Initialize();
            amplitude.Initialize();
            frequency.Initialize();
            duration.Initialize();
        }

        public void PlayConstraintsVibration()
        {
            // With priority 0 this request starts only when nothing is playing, since the manager
            // replaces a running vibration only for a strictly higher priority.
            var vibrationData = new VibrationData()
            {
                Priority = 0,
                UsePreset = preset.UsePreset,
                PresetType = preset.PresetType,
                VibrationDataConstants = new VibrationDataConstants()
                {
                    Amplitude = amplitude.Value,
                    Frequency = frequency.Value,
                    Duration = duration.Value,
                },
                PlayDelayed = false,
                DelayTime = 0.0f,
            };

            Debug.Log($"PlayConstraintsVibration UsePreset: {vibrationData.UsePreset}, PresetType: {vibrationData.PresetType}, " +
                      $"Amplitude: {vibrationData.VibrationDataConstants.Amplitude}, Frequency: {vibrationData.VibrationDataConstants.Frequency}," +
                      $"Duration: {vibrationData.VibrationDataConstants.Duration}");

            vibration.PlayVibration(vibrationData);
        }

        public void Load(VibrationData data)
        {
            // Setting these values fires the controls' change listeners, so SetPreset and the
            // slider labels update too; dropdown index and PresetType are exchanged by plain int
            // casts.
            preset.Dropdown.value = (int) data.PresetType;
            preset.UseToggle.isOn = data.UsePreset;
            amplitude.Slider.value = data.VibrationDataConstants.Amplitude;
            frequency.Slider.value = data.VibrationDataConstants.Frequency;
            duration.Slider.value = data.VibrationDataConstants.Duration;
        }

        [Serializable]
        private class Preset
        {
            public TMP_Dropdown Dropdown;
            public Toggle UseToggle;

            public PresetType PresetType;
            public bool UsePreset => UseToggle.isOn;

            public void Initialize()
            {
                Dropdown.AddOptions(Enum.GetNames(typeof(PresetType)).Select(x => new TMP_Dropdown.OptionData(x)).ToList());
                Dropdown.onValueChanged.AddListener(x => SetPreset((PresetType) x));
            }

            public void SetPreset(PresetType preset)
            {
                PresetType = preset;
            }
        }

        [Serializable]
        private class ConstraintSlider
        {
            public Slider Slider;
            public TextMeshProUGUI Text;

            public string Name;

            public float Value => Slider.value;

            public void Initialize()
            {
                // The label listener is added after this reset, so the text stays unset until the
                // slider first changes; Name "Amplitude" at 0.5 then shows "Amplitude: 0.5".
                Slider.value = 0.0f;

                Slider.onValueChanged.AddListener(x => this.Text.text = string.Format("{0}: {1}", Name, x));
            }
        }
    }
}
