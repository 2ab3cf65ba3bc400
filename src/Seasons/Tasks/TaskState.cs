/*
 * Serializable task progress: path, count and status.
 */
using System;

namespace ElteVan.Mimicry.Seasons.Tasks
{
	[Serializable]
	public class TaskState
	{
		public string path;
		public int count;
		public TaskStatus status;
	}
}
