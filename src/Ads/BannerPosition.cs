/*
 * Names the two screen spots, top center or bottom center, where a banner can sit.
 */
namespace ElteVan.Mimicry.Ads
{
	public enum BannerPosition
	{
		TopCenter,
		BottomCenter
	}
}
