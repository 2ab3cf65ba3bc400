/*
 * Steam failure cases: Steam not initialized, or payments not available.
 */
namespace ElteVan.Mimicry.User.Steam
{
	public enum SteamError
	{
		SteamNotInitialized,
		SteamPaymentNotAvailable
	}
}
