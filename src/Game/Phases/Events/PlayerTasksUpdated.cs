/*
 * An event carrying one or more tasks as shown to the player, each with a display color and a
 * localization term for its current step.
 */
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Phases.Events
{
	public class PlayerTasksUpdated : IEvent
	{
		public readonly PlayerTask[] playerTasks;
			
		public PlayerTasksUpdated(PlayerTask[] playerTasks) => this.playerTasks = playerTasks;
		
		public PlayerTasksUpdated(PlayerTask playerTask) => playerTasks = new[] { playerTask };
	}
	
	public class PlayerTask
	{
		public Color Color { get; set; }

		public string DescriptionTerm { get; set; }
	}
}
