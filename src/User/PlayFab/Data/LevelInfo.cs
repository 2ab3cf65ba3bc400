/*
 * Serializable pair of a level number and its jeton value.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class LevelInfo
    {
        public int level;
        public int jeton;
    }
}
