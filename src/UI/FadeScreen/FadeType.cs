/*
 * Fade kinds: None, FadeIn, FadeOut or FadeFull.
 */
namespace ElteVan.Mimicry.UI.FadeScreen
{
	public enum FadeType
	{
		None,
		FadeIn,
		FadeOut,
		FadeFull
	}
}
