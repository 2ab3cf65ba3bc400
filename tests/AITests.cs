/*
 * Tests of bot behaviour in a default match where the local player is the monster. They cover a
 * last bot escaping by the hatch, a bot opening the gate, a bot stopping sabotage after a delay, a
 * bot delivering a box and then playing a station without fleeing, and a bot returning to its
 * escape after fleeing. StartTasks is shared with the attack part of the class and always hands
 * back the first bot. Each test moves characters on the host, then polls game state under time
 * limits.
 */
using System.Linq;
using ElteVan.Mimicry.Character.AI;
using ElteVan.Mimicry.Game.Hatches;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Tests
{
    public partial class AITests : EngineTest
    {
        /// <summary>
        /// Read through SceneSingleton on every access, so it follows whichever scene is loaded.
        /// </summary>
        private static SpawnManager Spawn => SceneSingleton<SpawnManager>.Instance;

        [Fact]
        public void G42_LastBotWalksToTheHatchAndEscapes()
        {
            var bot = StartTasks();
            var hatch = Object.FindObjectOfType<Hatch>(true).transform.position;
            Host.Run(() =>
            {
                // Kills every bot but the first with 10000 damage, leaving that one as the last
                // human against the local monster.
                Spawn.GetBots().Skip(1).ToList().ForEach(other => other.Health.Damage(10000));
                // Starts the bot 6 m along +x from the hatch so it has to walk there.
                bot.GameObject.transform.position = hatch + new Vector3(6, 0, 0);
            });
            Until(() => PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.End), 30);
            Assert.True(bot.IsHatchEscaped());
            // The round must end because of the hatch escape and not for some other reason.
            Assert.Equal(FinishReason.HumansHatchEscaped, PhotonNetwork.CurrentRoom.GetFinishReason());
        }

        [Fact]
        public void G42_BotOpensTheGateAndWalksIntoTheEscapeZone()
        {
            var bot = StartTasks();
            // Places the bot 8 m behind the first gate panel on z before the tasks are completed.
            Host.Run(() => bot.GameObject.transform.position = Gate.Instance.Panels[0].transform.position + new Vector3(0, 0, -8));
            CompleteVictoryTasks();
            Until(() => Gate.Instance.State == SwitchState.OPENED, 30);
            Until(() => bot.IsGateEscaped(), 30);
        }

        [Fact]
        public void G42_BotStopsTheSabotageAtBothPanelsAfterItsDelay()
        {
            var bot = StartTasks();
            var sabotage = SceneSingleton<SabotageManager>.Instance;
            Host.Wait(61);
            Host.Execute("press Sabotage");
            Until(() => sabotage.State == SabotageState.Active);
            Host.Run(() => bot.GameObject.transform.position = sabotage.Points[0].transform.position + new Vector3(0, 0, 5));
            // Half a second after the bot arrives the sabotage is still active, so the bot does
            // not stop it at once.
            Host.Wait(0.5f);
            Assert.Equal(SabotageState.Active, sabotage.State);
            // Within 15 s it must reach Charging, with every deactivation point left Enabled.
            Until(() => sabotage.State == SabotageState.Charging, 15);
            Assert.All(sabotage.Points, point => Assert.Equal(SabotageDeactivationPointState.Enabled, point.State));
        }

        [Fact]
        public void G42_BotCarriesTheBoxToItsPlaceThenPlaysAStation()
        {
            var bot = StartTasks();
            // Uses the first task that is waiting for an item. Its two locations are found by
            // names built from the task name, with inactive objects included.
            var task = SceneSingleton<TaskManager>.Instance.Tasks.First(x => x.state == GameTaskState.PickupItem);
            var pickup = Object.FindObjectsOfType<PickupSubtaskLocation>(true).First(x => x.name == "PickupSubtaskLocation" + task.name);
            var station = Object.FindObjectsOfType<ActionSubtaskLocation>(true).First(x => x.name == "ActionSubtaskLocation" + task.name);
            Host.Wait(0.1f);
            Host.Run(() =>
            {
                bot.GameObject.transform.position = station.transform.position + new Vector3(0, 0, -10);
                // Interacting on the bot's behalf hands it the box directly, 10 m from the station
                // it must carry it to.
                pickup.Interact(bot.GameObject);
            });
            // Reaching DoFirstAction marks the delivery; by then the bot must not still hold a
            // task item.
            Until(() => task.state == GameTaskState.DoFirstAction, 20);
            Assert.False(bot.ItemController.HasAnyTaskItem());
            Until(() => bot.MiniGameAbility.Playing, 90);
            // Without the true flag only active locations are searched, and one of them must be in
            // progress.
            Assert.Contains(Object.FindObjectsOfType<ActionSubtaskLocation>(), x => x.State == ActionSubtaskState.InProgress);

            Host.Execute("press MonsterForm");
            Until(() => Spawn.GetLocalCharacter().IsMonsterForm());
            Host.Run(() => Spawn.GetLocalCharacter().GameObject.transform.position = bot.Position + new Vector3(0, 0, 3));
            Host.Wait(1);
            // While the mini-game runs, the bot's flee action stays off even with the monster 3 m
            // away for 1 s.
            Assert.False(bot.GameObject.GetComponentInChildren<ElteVan.Mimicry.Character.AI.Actions.AIActionFleeFromMonster>().ActionInProgress);
        }

        [Fact]
        public void G42_BotBackFromFleeingWalksTheSpaceGateRouteAgain()
        {
            // The Space map is needed here because of its SpaceGateway object.
            var bot = StartTasks(SceneType.Space);
            var monster = Spawn.GetLocalCharacter();
            var spaceGate = bot.GameObject.GetComponentInChildren<ElteVan.Mimicry.Character.AI.Actions.AIActionSpaceGate>();
            Host.Execute("press MonsterForm");
            Until(() => monster.IsMonsterForm());
            // Starts the bot 25 m behind SpaceGateway on z.
            Host.Run(() => bot.GameObject.transform.position = GameObject.Find("SpaceGateway").transform.position + new Vector3(0, 0, -25));
            CompleteVictoryTasks();
            Until(() => spaceGate.ActionInProgress, 30);
            Host.Wait(1);

            // The monster comes near and the bot flees; once the monster is gone it heads for the gate again.
            Host.Run(() => monster.GameObject.transform.position = bot.Position + new Vector3(0, 0, 3));
            // The monster's approach must cancel the space gate action within 5 s.
            Until(() => !spaceGate.ActionInProgress, 5);
            // Moving the monster 60 m away ends the threat. What is then awaited is the
            // AIActionGateEscape action, not the space gate one.
            Host.Run(() => monster.GameObject.transform.position = bot.Position + new Vector3(0, 0, 60));
            Until(() => bot.GameObject.GetComponentInChildren<ElteVan.Mimicry.Character.AI.Actions.AIActionGateEscape>().ActionInProgress, 30);
        }

        /// <summary>
        /// Waits up to 60 s for the Tasks phase, then until the local player is the monster and
        /// tasks exist. Indexing [0] throws if the match spawned no bots.
        /// </summary>
        private SpawnedCharacter StartTasks(SceneType map = SceneType.PolarBase)
        {
            StartMatch(GameMode.Default, map);
            Until(() => PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Tasks), 60);
            Until(() => PhotonNetwork.LocalPlayer.IsMonster() && SceneSingleton<TaskManager>.Instance.Tasks.Length > 0);
            return Spawn.GetBots()[0];
        }
    }
}
