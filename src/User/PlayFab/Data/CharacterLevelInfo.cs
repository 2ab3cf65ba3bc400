/*
 * Serializable pair of a character level and its jeton value.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class CharacterLevelInfo
    {
        public int level;
        public int jeton;
    }
}
