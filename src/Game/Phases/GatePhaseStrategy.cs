/*
 * Runs the gate phase of a match. On start it enables the Gate, resets the hatches, shows the gate
 * message for the local player's side and listens for "EscapePhase" timer ticks. It never starts
 * that timer itself: HatchPhaseStrategy starts a timer under the same name and does not stop it
 * when it switches the room to Gate. Each UpdateStrategy call rebuilds and sends the task list
 * with an escape task, then counts players and bots to decide whether the game should finish.
 */
using System.Linq;
using ElteVan.Mimicry.Game.Hatches;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;

namespace ElteVan.Mimicry.Game.Phases
{
    public class GatePhaseStrategy : TasksPhaseStrategy
    {
        private readonly Logger logger = Logger.Create<GatePhaseStrategy>();
        public override GamePhase Phase => GamePhase.Gate;
        private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;

        protected override void StartStrategy()
        {
            Gate.Instance.enabled = true;
            SceneSingleton<HatchesManager>.Instance.Reset();
            SceneSingleton<MessageManager>.Instance.ShowSpecialMessage(
                PhotonNetwork.LocalPlayer.IsMonster()
                    ? SpecialMessageType.GateOpenMonster
                    : SpecialMessageType.GateOpenHuman);
            // The subscription goes into the inherited subscriptions list, and its tick handler
            // decides the outcome only when the shared "EscapePhase" countdown reaches zero.
            subscriptions.Add(TimerManager.OnTick("EscapePhase", OnPhaseTimer));
        }

        public override void UpdateStrategy()
        {
            UpdateTasksState();
            // The escape task is added after UpdateTasksState and before SendTasksEvents, so the
            // list that is sent includes it.
            PlayerTasks.Add(new PlayerTask()
            {
                Color = TaskManager.EscapeTaskColor,
                DescriptionTerm = PhotonNetwork.LocalPlayer.IsMonster()
                    ? TaskManager.MonsterEscapeTask.mTerm
                    : TaskManager.GateTask.mTerm
            });

            SendTasksEvents();
            var bots = SpawnManager.GetBots();
            var activePlayers = PhotonNetworkExtension.ActivePlayers;
            // Escapes and alive humans combine real players with bots from SpawnManager, but
            // monsters are counted from active players only.
            var gateEscapedCount = activePlayers.CountGateEscaped() + bots.Count(x => x.IsGateEscaped());
            var aliveMonstersCount = activePlayers.CountAliveMonsters();
            var aliveHumansCount = activePlayers.CountAliveHumans() + bots.Count(x => x.IsAlive());
            var playerCount = PhotonNetworkExtension.Players.Length + bots.Count;
            // For example, with minCharacterCount 1, one player and no bots, this is true, and the
            // two zero-count checks below are skipped.
            var singlePlayer = (int)Configuration.minCharacterCount == 1 && playerCount == 1;

            // Monsters are checked first, so if both sides are at zero the reason is MonstersDead.
            if (!singlePlayer && aliveMonstersCount == 0)
            {
                InterruptPhase(FinishReason.MonstersDead);
                return;
            }

            if (!singlePlayer && aliveHumansCount == 0)
            {
                InterruptPhase(FinishReason.HumansDead);
                return;
            }

            // Example: 3 alive humans and 3 gate escapes finish the game. The aliveHumansCount > 0
            // test stops 0 >= 0 from ending a single-player game with no humans.
            if (gateEscapedCount >= aliveHumansCount && aliveHumansCount > 0)
            {
                InterruptPhase(FinishReason.HumansGateEscaped);
            }
        }

        private void InterruptPhase(FinishReason reason)
        {
            // The timer is stopped before FinishGame, so OnPhaseTimer cannot finish the game a
            // second time when it reaches zero.
            TimerManager.StopTimer("EscapePhase");
            PhotonNetwork.CurrentRoom.FinishGame(reason);
        }

        private void OnPhaseTimer(int timer)
        {
            logger.Trace("OnPhaseTimer", timer);
            if (timer != 0) return;

            // At zero, humans win if any active player has escaped through the gate. Bots are not
            // counted here. Otherwise the result is HumansDead.
            if (PhotonNetworkExtension.ActivePlayers.CountGateEscaped() > 0)
            {
                PhotonNetwork.CurrentRoom.FinishGame(FinishReason.HumansGateEscaped);
            }
            else
            {
                PhotonNetwork.CurrentRoom.FinishGame(FinishReason.HumansDead);
            }
        }
    }
}
