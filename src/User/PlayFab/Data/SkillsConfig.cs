/*
 * Serializable level costs plus separate skill lists for human and monster.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class SkillsConfig
    {
        public LevelCost[] costs;
        public SkillConfig[] human;
        public SkillConfig[] monster;
    }
}
