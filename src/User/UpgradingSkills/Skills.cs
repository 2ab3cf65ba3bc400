/*
 * Upgradeable skill identifiers as lowercase string constants, seven in all, from hp to sense, so
 * every lookup uses one spelling.
 */
namespace ElteVan.Mimicry.User.UpgradingSkills
{
	public static class Skills
	{
		public const string Hp = "hp";

		public const string Damage = "damage";

		public const string Speed = "speed";

		public const string Spread = "spread";

		public const string Medic = "medic";

		public const string Regeneration = "regeneration";

		public const string Sense = "sense";
	}
}
