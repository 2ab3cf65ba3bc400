/*
 * Season task difficulty levels Easy, Medium and Hard, plus a Premium level.
 */
namespace ElteVan.Mimicry.Seasons.Tasks
{
	public enum TaskLevel
	{
		Easy,
		Medium,
		Hard,
		Premium
	}
}
