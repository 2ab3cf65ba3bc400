/*
 * Pairs a daily task with its progress state.
 */
using System;

namespace ElteVan.Mimicry.Seasons.Tasks
{
	[Serializable]
	public class DailyTaskAndState
	{
		public DailyTask task;
		public TaskState state;
	}
}
