/*
 * Serializable silver and gold cost attached to one level.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class LevelCost
    {
        public int level;
        public int silver;
        public int gold;
    }
}
