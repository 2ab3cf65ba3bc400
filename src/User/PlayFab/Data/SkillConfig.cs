/*
 * Serializable skill definition: a real value and its units, a display value and its units, and
 * silverLevels.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class SkillConfig
    {
        public string name;
        public float realValue;
        public string realUnits;
        public float displayValue;
        public string displayUnits;
        public int silverLevels;
    }
}
