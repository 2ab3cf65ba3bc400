/*
 * Selects the round's rule set: the Default mode or Deathmatch.
 */
namespace ElteVan.Mimicry.Game.Modes
{
	public enum GameMode
	{
		Default,
		Deathmatch
	}
}
