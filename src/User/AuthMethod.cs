/*
 * Sign-in methods, from None and Guest through account providers to Steam.
 */
namespace ElteVan.Mimicry.User
{
	public enum AuthMethod
	{
		None,
		Guest,
		Mimicry,
		Email,
		Google,
		Apple,
		Facebook,
		Steam
	}
}
