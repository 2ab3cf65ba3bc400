/*
 * Chest lifecycle from Closed through Queued, Opening and Opened to Rewarded.
 */
namespace ElteVan.Mimicry.Seasons.Chests
{
	public enum ChestStatus
	{
		Closed,
		Queued,
		Opening,
		Opened,
		Rewarded
	}
}
