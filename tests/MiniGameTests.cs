using System;
using System.Linq;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.MiniGames;
using ElteVan.Mimicry.Objects.Interactive.Events;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Host;
using Xunit;

namespace Tests
{
    public partial class MiniGameTests : EngineTest
    {
        private static SpawnedCharacter Local => SceneSingleton<SpawnManager>.Instance.GetLocalCharacter();

        private static T Of<T>(GameTask task) where T : Component => UnityEngine.Object.FindObjectsOfType<T>(true).First(x => x.name == typeof(T).Name + task.name);

        [Fact]
        public void G5_PickUpApplyAndPlayTheStationsGameCreditsTheTask()
        {
            var task = StartTasks(GameTaskState.PickupItem);
            Host.Wait(0.1f);
            InteractAt(Of<PickupSubtaskLocation>(task));
            Until(() => task.state == GameTaskState.ApplyItem);
            InteractAt(Of<ApplySubtaskLocation>(task));
            Until(() => task.state == GameTaskState.DoFirstAction);

            var game = Open(task);
            Assert.False(SceneSingleton<SpawnManager>.Instance.GetCharacter(PhotonNetwork.PlayerListOthers[0]).MiniGameAbility.Playing, "each character plays its own game");
            Until(() =>
            {
                Host.Execute("press SpeedUpMiniGame");
                return !game.activeInHierarchy;
            }, 30);
            Until(() => task.completedActionCount == 1);
            Assert.Equal(GameTaskState.DoOtherActions, task.state);
            Assert.True(Of<ActionSubtaskLocation>(task).Completed);
        }

        [Fact]
        public void G6_CancelledGameClosesItsViewWithoutCredit()
        {
            var task = StartTasks(GameTaskState.DoFirstAction);
            var game = Open(task);
            Host.Wait(0.2f);
            Host.Execute("press CancelMiniGame");
            Until(() => !game.activeInHierarchy && !Local.MiniGameAbility.Playing);
            Host.Wait(1);
            Assert.Equal(0, task.completedActionCount);
            Assert.False(Of<ActionSubtaskLocation>(task).Completed);
        }

        /// <summary>
        /// The player interacts with the task's station, whose task data names the QTE game; the
        /// host opens that game's view.
        /// </summary>
        private GameObject Open(GameTask task)
        {
            var station = Of<ActionSubtaskLocation>(task);
            station.TaskInfo.gameType = Marker<QTEGame>();
            Host.Wait(0.1f);
            Until(() => station.IsActive && station.CanInteract(Local.GameObject));
            InteractAt(station);
            var view = UnityEngine.Object.FindObjectOfType<QTEGame>().transform.Find("View").gameObject;
            Until(() => view != null && view.activeInHierarchy);
            return view;
        }

        [Fact]
        public void G28_QTEGameEndsSoonerWithEachPress()
        {
            var model = Play<QTEGame>();
            Host.Wait(5);
            Assert.True(model.Playing, "the bars fill over 30 s");
            for (var i = 0; i < 12; i++)
            {
                Host.Execute("press SpeedUpMiniGame");
            }
            Host.Wait(1);
            Assert.True(model.Completed && !model.Playing);
        }

        [Fact]
        public void G21_DisableSecuritySystemTakesThePasswordOfTheHint()
        {
            var model = Play<DisableSecuritySystem>();
            Click("Key1", "Confirm");
            Host.Wait(2);
            Assert.False(model.Completed);
            Assert.Equal("", UnityEngine.Object.FindObjectOfType<DisableSecuritySystemView>().GetComponentsInChildren<TMPro.TextMeshProUGUI>()[0].text);
            Click("Key4", "Key2", "Confirm");
            UntilDone(model);
        }

        [Fact]
        public void G25_MineBuildingCodeIsFoundByTrialAndError()
        {
            var model = Play<MineBuilding>();
            var code = new System.Collections.Generic.List<int>();
            while (model.Playing && code.Count < 4)
            {
                foreach (var digit in Enumerable.Range(1, 9).Except(code))
                {
                    Click(code.Select(x => "Key" + x).Append("Key" + digit).ToArray());
                    if (!GameHost.Find<UnityEngine.UI.Button>("Key" + digit).interactable)
                    {
                        code.Add(digit);
                        break;
                    }
                }
            }
            UntilDone(model);
        }

        [Fact]
        public void G33_SetStationToRemoteControlTurnsEveryActiveButtonGreen()
        {
            var model = Play<SetStationToRemoteControl>();
            var buttons = UnityEngine.Object.FindObjectsOfType<ComputerButton>();
            Assert.Equal(2, buttons.Count(x => x.CurrentColor != ComputerButton.ButtonColor.Gray));
            for (var i = 0; i < 200 && buttons.FirstOrDefault(x => x.CurrentColor is not ComputerButton.ButtonColor.Gray and not ComputerButton.ButtonColor.Green) is { } next; i++)
            {
                Click(next.name);
            }
            UntilDone(model);
        }

        [Fact]
        public void G34_StartGeneratorTakesTheHintsSequenceAndAWrongPressStartsAgain()
        {
            var model = Play<StartGeneratorGame>();
            Click("Key2", "Key1", "Key3", "Key1");
            Host.Wait(1);
            Assert.True(model.Playing && !model.Completed);
            Click("Key2", "Key3", "Key1");
            UntilDone(model);
        }

        [Fact]
        public void G35_StopFusionReactorLocksEachLitTankBeforeTheTimerEnds()
        {
            var model = Play<StopFusionReactor>();
            Host.Wait(21);
            Assert.True(model.Playing && !model.Completed, "time ran out: the game starts again, not completed");
            var tanks = UnityEngine.Object.FindObjectsOfType<FuelTank>();
            Until(() =>
            {
                if (tanks.Any(x => x.GetComponentInChildren<UnityEngine.UI.Image>().sprite.name == "green" && !x.IsSuccess))
                {
                    Click("Check");
                }
                return model.Completed && !model.Playing;
            });
        }

        /// <summary>
        /// The map's mini games under their host; the game of T is started as MiniGameAbility
        /// starts it for the local player.
        /// </summary>
        private MiniGameModel Play<T>() where T : BaseMiniGame
        {
            Host.Run(() =>
            {
                var canvas = new GameObject("Canvas");
                canvas.SetActive(false);
                Scenes.MiniGames(canvas, canvas, new TaskInfo[0]);
                canvas.SetActive(true);
            });
            var model = new MiniGameModel();
            model.SetGameType(Marker<T>());
            model.StartGame();
            Host.Run(() => EventBus.Dispatch(new MiniGameAbilityUpdated(model)));
            Host.Frame();
            Assert.True(UnityEngine.Object.FindObjectOfType<T>().transform.Find("View").gameObject.activeInHierarchy);
            return model;
        }

        private void Click(params string[] paths)
        {
            foreach (var path in paths)
            {
                Host.Execute("click View/" + path);
            }
        }

        private void UntilDone(MiniGameModel model) => Until(() => model.Completed && !model.Playing);

        private static MiniGameMarker Marker<T>() where T : BaseMiniGame
        {
            var host = UnityEngine.Object.FindObjectOfType<MiniGameHost>();
            var games = (MiniGameInfo[])typeof(MiniGameHost).GetField("games", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(host);
            return games.First(x => x.Game is T).Marker;
        }

        private GameTask StartTasks(GameTaskState state)
        {
            StartMatch(GameMode.Default, SceneType.School, 3, 3, "Monster");
            OthersLoad();
            Until(() => SceneSingleton<TaskManager>.Instance.Tasks.Any(x => x.state == state), 5);
            return SceneSingleton<TaskManager>.Instance.Tasks.Where(x => x.state == state).OrderByDescending(x => Of<ActionSubtaskLocation>(x).IsActive).First();
        }

        private static Photon.Realtime.Room Room => PhotonNetwork.CurrentRoom;
    }
}
