/*
 * On entering the end phase, turns off gameplay input for the local character if one is spawned,
 * then asks the game manager to finish the round.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Game.Phases.Deathmatch
{
	public class EndDeathmatchPhaseStrategy : BasePhaseStrategy
	{
		private readonly Logger logger = Logger.Create<EndPhaseStrategy>(LogLevel.Info);

		public override GamePhase Phase => GamePhase.End;

		protected override void StartStrategy()
		{
			var localCharacter = SceneSingleton<SpawnManager>.Instance.GetLocalCharacter();
			if (localCharacter != null)
				EventBus.Dispatch(new GameplayInputChanged(localCharacter.GameObject, false));
			
			Utility.Singleton<GameManager>.Instance.FinishRound();
		}
	}
}
