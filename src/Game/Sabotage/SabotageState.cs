/*
 * Sabotage stages declared in order from Unavailable through Charging and Ready to Active.
 */
namespace ElteVan.Mimicry.Game.Sabotage
{
	public enum SabotageState
	{
		Unavailable,
		Charging,
		Ready,
		Active
	}
}
