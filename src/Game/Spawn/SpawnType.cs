/*
 * Marks whether a spawned character is a Player, the zero default, or a Bot.
 */
namespace ElteVan.Mimicry.Game.Spawn
{
	public enum SpawnType
	{
		Player,
		Bot
	}
}
