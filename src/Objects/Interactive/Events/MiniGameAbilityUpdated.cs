/*
 * Event that carries the mini-game model whose ability was updated, stored read-only.
 */
using ElteVan.Mimicry.MiniGames;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Objects.Interactive.Events
{
	public class MiniGameAbilityUpdated : IEvent
	{
		public readonly IMiniGameModel miniGame;

		public MiniGameAbilityUpdated(IMiniGameModel miniGame)
		{
			this.miniGame = miniGame;
		}
	}
}
