/*
 * Task step states in declared order, from PickupItem through the actions to Completed.
 */
namespace ElteVan.Mimicry.Game.Tasks
{
	public enum GameTaskState
	{
		PickupItem,
		ApplyItem,
		DoFirstAction,
		DoOtherActions,
		Completed
	}
}
