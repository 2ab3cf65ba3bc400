/*
 * Two-step load status: Processing, the zero default, until Completed.
 */
namespace ElteVan.Mimicry.Game.Levels
{
	public enum LoadingSceneState
	{
		Processing,
		Completed
	}
}
