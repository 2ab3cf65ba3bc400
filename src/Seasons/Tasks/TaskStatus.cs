/*
 * Season task states from Initial through InProgress and Completed to Rewarded.
 */
namespace ElteVan.Mimicry.Seasons.Tasks
{
	public enum TaskStatus
	{
		Initial,
		InProgress,
		Completed,
		Rewarded
	}
}
