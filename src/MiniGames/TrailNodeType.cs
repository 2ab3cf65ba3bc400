/*
 * Trail node kinds: ordinary Default nodes or a Finish node.
 */
namespace ElteVan.Mimicry.MiniGames
{
	public enum TrailNodeType
	{
		Default,
		Finish
	}
}
