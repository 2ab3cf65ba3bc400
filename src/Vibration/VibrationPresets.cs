/*
 * Inspector-editable asset, created from the Mimicry/Vibration/Presets menu, holding the light,
 * medium and heavy requests VibrationManager plays and its wait after any preset pattern; code can
 * only read them.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Vibration
{
    [CreateAssetMenu(fileName = "VibrationPresets", menuName = "Mimicry/Vibration/Presets")]
    public class VibrationPresets : ScriptableObject
    {
        [field: SerializeField]
        public float PresetDefaultDuration
        {
            get; private set;
        }

        [field: SerializeField]
        public VibrationData Light
        {
            get; private set;
        }

        [field: SerializeField]
        public VibrationData Medium
        {
            get; private set;
        }

        [field: SerializeField]
        public VibrationData Heavy
        {
            get; private set;
        }
    }
}
