/*
 * Platforms as single bits 1, 2 and 4, the same values PlatformMask uses.
 */
namespace ElteVan.Mimicry.Utility
{
	public enum Platform
	{
		Android = 1,
		IOS = 2,
		Standalone = 4
	}
}
