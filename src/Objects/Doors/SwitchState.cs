/*
 * Door switch states, with OPENING and CLOSING as the transitions between OPENED and CLOSED.
 */
namespace ElteVan.Mimicry.Objects.Doors
{
	public enum SwitchState
	{
		OPENING,
		OPENED,
		CLOSING,
		CLOSED
	}
}
