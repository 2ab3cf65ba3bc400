/*
 * Gateway states in declared order: Base, Disinfection, then Space.
 */
namespace ElteVan.Mimicry.Objects.SpaceGateway
{
	public enum SpaceGatewayState
	{
		Base,
		Disinfection,
		Space
	}
}
