/*
 * An event announcing that a round ended, with its reason.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Game.Phases.Events
{
	public class RoundFinished : IEvent
	{
		public readonly FinishReason reason;
		
		public RoundFinished(FinishReason reason) => this.reason = reason;
	}
}
