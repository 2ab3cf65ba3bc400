/*
 * Timer display formats: one for chest timers, one for premium timers.
 */
namespace ElteVan.Mimicry.UI.Menus.Components
{
	public enum TimerFormat
	{
		ChestTimer,
		PremiumTimer
	}
}
