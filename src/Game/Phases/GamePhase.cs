/*
 * Round phases declared in order, from None through Loot and Tasks to End.
 */
namespace ElteVan.Mimicry.Game.Phases
{
	public enum GamePhase
	{
		None,
		Loot,
		Tasks,
		Hatch,
		Gate,
		End
	}
}
