/*
 * Runs the closing stage of a round. On enable it turns off gameplay input for the local
 * character, if one is spawned, and announces the round result with the room's finish reason. It
 * then starts a named countdown, and the zero tick of that countdown asks the game manager to
 * finish the round.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Photon.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;

namespace ElteVan.Mimicry.Game.Phases
{
	public class EndPhaseStrategy: BasePhaseStrategy
	{
		private readonly Logger logger = Logger.Create<EndPhaseStrategy>(LogLevel.Info);

		public override GamePhase Phase => GamePhase.End;

		private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;

		protected override void StartStrategy()
		{
			var localCharacter = SpawnManager.Instance.GetLocalCharacter();

			if (localCharacter != null)
			{
				EventBus.Dispatch(new GameplayInputChanged(localCharacter.GameObject, false));
			}

			EventBus.Dispatch(new RoundFinished(PhotonNetwork.CurrentRoom.GetFinishReason()));

			// The tick subscription goes into the base class's set, so it is dropped when this
			// component is disabled, and a disabled end phase no longer reacts to the timer.
			subscriptions.Add(TimerManager.OnTick("EndPhase", OnPhaseTimer));
			TimerManager.StartTimer("EndPhase", Configuration.endPhaseTime);
		}

		private void OnPhaseTimer(int timer)
		{
			logger.Trace(nameof(OnPhaseTimer), timer);

			// Only the tick that reports zero finishes the round; every earlier tick is just
			// logged.
			if (timer == 0)
			{
				GameManager.Instance.FinishRound();
			}
		}
	}
}
