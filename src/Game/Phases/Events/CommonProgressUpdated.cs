/*
 * An event carrying overall task progress: the counts of half-completed and completed tasks, and
 * the completed count needed for victory.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Game.Phases.Events
{
	public class CommonProgressUpdated : IEvent
	{
		public readonly int halfCompletedTaskCount;
		public readonly int completedTaskCount;
		public readonly int victoryTaskCount;

		public CommonProgressUpdated(int halfCompletedTaskCount, int completedTaskCount, int victoryTaskCount)
		{
			this.halfCompletedTaskCount = halfCompletedTaskCount;
			this.completedTaskCount = completedTaskCount;
			this.victoryTaskCount = victoryTaskCount;
		}
	}
}
