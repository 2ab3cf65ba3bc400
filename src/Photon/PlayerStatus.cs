/*
 * Player readiness states in declared order: Pending, Ready, Loading, then Loaded.
 */
namespace ElteVan.Mimicry.Photon
{
	public enum PlayerStatus
	{
		Pending,
		Ready,
		Loading,
		Loaded
	}
}
