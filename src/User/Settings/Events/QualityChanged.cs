/*
 * Dispatched by SettingsManager after the quality level is saved, carrying the new level.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Settings.Events
{
	public class QualityChanged : IEvent
	{
		public readonly Quality quality;

		public QualityChanged(Quality quality)
		{
			this.quality = quality;
		}
	}
}
