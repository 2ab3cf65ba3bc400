/*
 * Serializable vibration request: a priority, either a preset pattern or constant amplitude,
 * frequency and duration, and an optional start delay.
 */
using System;
using Lofelt.NiceVibrations;

namespace ElteVan.Mimicry.Vibration
{
    [Serializable]
    public class VibrationData
    {
        public int Priority;

        public bool UsePreset;

        public HapticPatterns.PresetType PresetType;

        public VibrationDataConstants VibrationDataConstants;

        public bool PlayDelayed;

        public float DelayTime;
    }
}
