/*
 * Reasons a character can be kicked, with None as the zero default.
 */
namespace ElteVan.Mimicry.Game.Reports
{
	public enum KickReason
	{
		None,
		Timeout,
		Reports
	}
}
