/*
 * Runs the loot phase. After a short delay it marks the local player as loaded, shows a single
 * loot task and starts the "LootPhase" countdown with lootPhaseTime. Two seconds later the master
 * client generates weapons. When the countdown reaches zero, every client kicks active players who
 * never reported loaded, and the master assigns tasks and switches the room to Tasks.
 */
using System.Collections;
using System.Linq;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects.Weapons;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Game.Phases
{
    public class LootPhaseStrategy : BasePhaseStrategy
    {
        private readonly Logger logger = Logger.Create<LootPhaseStrategy>();
        private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;
        private TaskManager TaskManager => SceneSingleton<TaskManager>.Instance;
        private WeaponManager WeaponManager => SceneSingleton<WeaponManager>.Instance;

        public override GamePhase Phase => GamePhase.Loot;

        protected override void StartStrategy()
        {
            // The tick listener is added before the coroutine starts the timer.
            subscriptions.Add(TimerManager.OnTick("LootPhase", OnPhaseProgress));
            StartCoroutine(StartLootRoutine());
        }

        private IEnumerator StartLootRoutine()
        {
            yield return new WaitForSeconds(0.5f);
            // This flag is what the zero-tick check reads, and a player is kicked if it is still
            // unset when the countdown ends.
            PhotonNetwork.LocalPlayer.SetGameLoaded();

            // This class derives from BasePhaseStrategy rather than TasksPhaseStrategy, so it
            // dispatches its one-task PlayerTasksUpdated event itself.
            EventBus.Dispatch(new PlayerTasksUpdated(new PlayerTask
            {
                Color = TaskManager.DefaultTaskColor,
                DescriptionTerm = TaskManager.LootTask.mTerm,
            }));

            TimerManager.StartTimer("LootPhase", Configuration.lootPhaseTime);
            yield return new WaitForSeconds(2f);

            // Only the master generates weapons, 2 seconds after the timer starts.
            if (PhotonNetwork.IsMasterClient)
            {
                WeaponManager.GenerateWeapons();
            }
        }

        private void OnPhaseProgress(int timer)
        {
            logger.Trace("OnPhaseProgress", timer);

            if (timer == 0)
            {
                // Every client runs this kick, not only the master. ProgressManager treats any
                // kick whose reason is not Reports as a timeout.
                PhotonNetworkExtension.ActivePlayers
                    .Where(player => !player.IsGameLoaded())
                    .ForEach(player => player.Kick(KickReason.Timeout));

                if (PhotonNetwork.IsMasterClient)
                {
                    // Tasks are assigned while the room is still in Loot, before the phase switch
                    // that other clients react to.
                    TaskManager.AssignTasks();
                    PhotonNetwork.CurrentRoom.SetGamePhase(GamePhase.Tasks);
                }
            }
        }
    }
}
