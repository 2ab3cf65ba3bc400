using System;

namespace ElteVan.Mimicry.Vibration
{
    /// <summary>
    /// A constant vibration: amplitude and frequency from 0 to 1, duration in seconds.
    /// </summary>
    [Serializable]
    public class VibrationDataConstants
    {
        public float Amplitude;
        public float Frequency;
        public float Duration;
    }
}
