/*
 * Runs the hatch phase. On start the master client enables random hatches, every client shows its
 * side's hatch message, and the "EscapePhase" countdown is started with escapePhaseTime. Each
 * UpdateStrategy call sends the task list with an escape task and then checks, in order, for dead
 * monsters, dead humans, completed tasks and hatch escapes. Completing enough tasks moves the room
 * to the Gate phase without stopping the timer. If the countdown reaches zero, the game always
 * finishes as HumansDead.
 */
using System.Linq;
using ElteVan.Mimicry.Game.Hatches;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;

namespace ElteVan.Mimicry.Game.Phases
{
    public class HatchPhaseStrategy : TasksPhaseStrategy
    {
        private readonly Logger logger = Logger.Create<HatchPhaseStrategy>();
        private HatchesManager HatchesManager => SceneSingleton<HatchesManager>.Instance;
        public override GamePhase Phase => GamePhase.Hatch;
        private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;

        protected override void StartStrategy()
        {
            if (PhotonNetwork.IsMasterClient)
            {
                // Only the master client picks which hatches open.
                HatchesManager.EnableRandomHatches();
            }

            SceneSingleton<MessageManager>.Instance.ShowSpecialMessage(
                PhotonNetwork.LocalPlayer.IsMonster() ? SpecialMessageType.HatchOpenMonster : SpecialMessageType.HatchOpenHuman);
            // The tick listener is registered before StartTimer, so it is in place for the first
            // tick.
            subscriptions.Add(TimerManager.OnTick("EscapePhase", OnPhaseTimer));
            TimerManager.StartTimer("EscapePhase", Configuration.escapePhaseTime);
        }

        public override void UpdateStrategy()
        {
            UpdateTasksState();
            PlayerTasks.Add(new PlayerTask()
            {
                Color = TaskManager.EscapeTaskColor,
                DescriptionTerm = PhotonNetwork.LocalPlayer.IsMonster()
                    ? TaskManager.MonsterEscapeTask.mTerm
                    : TaskManager.HatchTask.mTerm
            });

            SendTasksEvents();
            var bots = SpawnManager.GetBots();
            var activePlayers = PhotonNetworkExtension.ActivePlayers;
            var hatchEscapedCount = activePlayers.CountHatchEscaped() + bots.Count(x => x.IsHatchEscaped());
            var aliveMonstersCount = activePlayers.CountAliveMonsters();
            var aliveHumansCount = activePlayers.CountAliveHumans() + bots.Count(x => x.IsAlive());
            var playerCount = PhotonNetworkExtension.Players.Length + bots.Count;
            var singlePlayer = (int)Configuration.minCharacterCount == 1 && playerCount == 1;
            // This is true only in single-player when the lone character is a monster.
            var singleMonster = singlePlayer && PhotonNetwork.LocalPlayer.IsMonster();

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

            // This check comes after the death checks, so a side wiped out in the same update
            // still ends the game. Reaching VictoryTaskCount moves the room to Gate and leaves the
            // "EscapePhase" timer running for GatePhaseStrategy.
            if (CompletedTaskCount >= VictoryTaskCount)
            {
                PhotonNetwork.CurrentRoom.SetGamePhase(GamePhase.Gate);
                return;
            }

            // A lone monster has 0 humans and 0 escapes, and 0 >= 0 would finish the game at once,
            // so that case is excluded. Outside single-player, aliveHumansCount is above zero here
            // because of the earlier return.
            if (!singleMonster && hatchEscapedCount >= aliveHumansCount)
            {
                InterruptPhase(FinishReason.HumansHatchEscaped);
            }
        }

        private void InterruptPhase(FinishReason reason)
        {
            // Stopping the timer first keeps OnPhaseTimer from calling FinishGame again later.
            TimerManager.StopTimer("EscapePhase");
            PhotonNetwork.CurrentRoom.FinishGame(reason);
        }

        private void OnPhaseTimer(int timer)
        {
            logger.Trace("OnPhaseTimer", timer);
            if (timer != 0) return;

            // Any other tick value is ignored.
            PhotonNetwork.CurrentRoom.FinishGame(FinishReason.HumansDead);
        }
    }
}
