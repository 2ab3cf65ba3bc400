/*
 * Special in-game message kinds, with separate human and monster variants for hatch, gate and
 * sabotage start.
 */
namespace ElteVan.Mimicry.UI.Game.Messages
{
	public enum SpecialMessageType
	{
		YouAreMonster,
		MonsterHere,
		HatchOpenHuman,
		HatchOpenMonster,
		GateOpenHuman,
		GateOpenMonster,
		SabotageStartHuman,
		SabotageStartMonster,
		SabotageEnd,
		KillByGun,
		Suicide,
		Kick,
		Execution
	}
}
