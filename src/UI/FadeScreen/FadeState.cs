/*
 * Fade status; FadeCompleted is zero, so it is the default.
 */
namespace ElteVan.Mimicry.UI.FadeScreen
{
	public enum FadeState
	{
		FadeCompleted,
		FadeProcessing
	}
}
