/*
 * Serializable skill data, where each skill is a name and a level, kept separately for humans and
 * monsters.
 */
namespace ElteVan.Mimicry.User.UpgradingSkills
{
    [System.Serializable]
    public class PlayerSkill
    {
        public string name;

        public int level;
    }
    [System.Serializable]
    public class PlayerSkills
    {
        public PlayerSkill[] human;
        public PlayerSkill[] monster;
    }
}
