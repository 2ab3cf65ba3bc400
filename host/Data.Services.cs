/*
 * Builds the service assets in memory: localized strings, vibration presets, music tracks,
 * interface sounds and a bad-word list, with their clips and mixer groups created by name.
 */
using System.Linq;
using Crosstales.BWF.Data;
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.Vibration;
using I2.Loc;
using Lofelt.NiceVibrations;
using UnityEngine;
using UnityEngine.Audio;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// Every string of the asset reads the term named after its field.
        /// </summary>
        public static LocalizedStrings LocalizedStrings()
        {
            return Asset<LocalizedStrings>("LocalizedStrings", strings =>
            {
                // Only public fields typed LocalizedString get a term, which is the field name
                // with any leading '@' removed, so a field named title reads the term title.
                foreach (var field in typeof(LocalizedStrings).GetFields().Where(f => f.FieldType == typeof(LocalizedString)))
                {
                    field.SetValue(strings, new LocalizedString { mTerm = field.Name.TrimStart('@') });
                }
            });
        }

        /// <summary>
        /// Light: a short constant buzz; medium and heavy: impact presets that outrank it.
        /// </summary>
        public static VibrationPresets VibrationPresets()
        {
            return Asset<VibrationPresets>("VibrationPresets", presets =>
            {
                // These properties are written through their backing fields by name with
                // Scenes.Set, so renaming a property breaks these lines without any build error.
                Scenes.Set(presets, "<PresetDefaultDuration>k__BackingField", 0.3f);
                Scenes.Set(presets, "<Light>k__BackingField", new VibrationData { Priority = 0, VibrationDataConstants = new VibrationDataConstants { Amplitude = 0.3f, Frequency = 0.5f, Duration = 0.1f } });
                // Medium and Heavy play impact presets instead of constants, while Light plays a
                // 0.1 s buzz at amplitude 0.3 and frequency 0.5.
                Scenes.Set(presets, "<Medium>k__BackingField", new VibrationData { Priority = 1, UsePreset = true, PresetType = HapticPatterns.PresetType.MediumImpact });
                Scenes.Set(presets, "<Heavy>k__BackingField", new VibrationData { Priority = 2, UsePreset = true, PresetType = HapticPatterns.PresetType.HeavyImpact });
            });
        }

        public static MusicTrack Track(string clip, float length, bool loop)
        {
            // The clip is an empty AudioClip carrying only a name and a length, routed to a new
            // mixer group named Music.
            return new MusicTrack { clip = new AudioClip { name = clip, length = length }, output = new AudioMixerGroup { name = "Music" }, loop = loop };
        }

        public static SoundInfo[] Sounds()
        {
            // Each of the three sounds gets a 0.2 s clip named after its enum value.
            return new[] { Sound.ButtonBig, Sound.ButtonSmall, Sound.Notification }
                .Select(sound => new SoundInfo { sound = sound, clip = new AudioClip { name = sound.ToString(), length = 0.2f } })
                .ToArray();
        }

        /// <summary>
        /// The bad-word filter's word list.
        /// </summary>
        public static Source BadWords()
        {
            return new Source { Name = "english", Words = { "idiot", "moron", "stupid", "loser" } };
        }
    }
}
