/*
 * Defines a manually started and stopped ability that blocks positional and rotational input and
 * may run alongside other abilities.
 */
using Opsive.UltimateCharacterController.Character.Abilities;

namespace ElteVan.Mimicry.Character.Abilities
{
	[DefaultStartType(AbilityStartType.Manual)]
	[DefaultStopType(AbilityStopType.Manual)]
	[DefaultAllowPositionalInput(false)]
	[DefaultAllowRotationalInput(false)]
	public class StopMovement : Ability
	{
		public override bool IsConcurrent => true;
	}
}
