/*
 * States of a sabotage deactivation point: Enabled, Pending or Disabled.
 */
namespace ElteVan.Mimicry.Game.Sabotage
{
	public enum SabotageDeactivationPointState
	{
		Enabled,
		Pending,
		Disabled
	}
}
