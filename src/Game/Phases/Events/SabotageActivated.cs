/*
 * An event announcing an active sabotage by its localization term and color.
 */
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Phases.Events
{
	public class SabotageActivated : IEvent
	{
		public readonly string term;
		public readonly Color color;

		public SabotageActivated(string term, Color color)
		{
			this.color = color;
			
			this.term = term;
		}
	}
}
