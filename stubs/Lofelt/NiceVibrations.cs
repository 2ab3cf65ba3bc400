// Stand-in for Lofelt Nice Vibrations (plain stand-in: no device; keeps what it is asked to play).
namespace Lofelt.NiceVibrations
{
    public static class HapticController
    {
        public static bool hapticsEnabled = true;

        public static void Stop()
        {
        }
    }

    public static class HapticPatterns
    {
        public enum PresetType
        {
            Selection,
            Success,
            Warning,
            Failure,
            LightImpact,
            MediumImpact,
            HeavyImpact,
            RigidImpact,
            SoftImpact,
            None
        }

        public static PresetType LastPreset { get; private set; } = PresetType.None;

        public static (float amplitude, float frequency, float duration) LastConstant { get; private set; }

        /// <summary>
        /// Only records the preset, where Nice Vibrations plays it on the device.
        /// </summary>
        public static void PlayPreset(PresetType presetType)
        {
            LastPreset = presetType;
        }

        public static void PlayConstant(float amplitude, float frequency, float duration)
        {
            LastConstant = (amplitude, frequency, duration);
        }
    }
}
