/*
 * Bus event that carries a chest id.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Seasons.Events
{
	public class ChestOpened : IEvent
	{
		public readonly string chestId;

		public ChestOpened(string chestId)
		{
			this.chestId = chestId;
		}
	}
}
