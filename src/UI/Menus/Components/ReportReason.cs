/*
 * Reasons selectable for a report: inactivity, abuse, cheating, foul play or tampering.
 */
namespace ElteVan.Mimicry.UI.Menus.Components
{
	public enum ReportReason
	{
		Inactivity,
		Abuse,
		Cheating,
		FoulPlay,
		Tampering
	}
}
