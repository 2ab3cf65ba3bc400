/*
 * Holds the shared steps the partial test class uses to reach a mini game in a running match, plus
 * the tests of the task flow and of the keypad and button games. Deal starts a match on the map
 * whose game list names T, and has the master reassign tasks until T's station task appears. Open
 * walks the local character through pickup and apply when needed and then uses the station until
 * T's view is shown. Play chains the two and returns the local character's MiniGameAbility, which
 * UntilDone polls until it is completed and no longer playing.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Character.Abilities;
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
        /// <summary>
        /// The local character is looked up again on each read.
        /// </summary>
        private static SpawnedCharacter Local => SceneSingleton<SpawnManager>.Instance.GetLocalCharacter();

        /// <summary>
        /// Inactive objects are searched too. The match is an object named after the component type
        /// followed by the task's name, and First throws when there is none.
        /// </summary>
        private static T Of<T>(GameTask task) where T : Component => UnityEngine.Object.FindObjectsOfType<T>(true).First(x => x.name == typeof(T).Name + task.name);

        [Fact]
        public void G5_PickUpApplyAndPlayTheStationsGameCreditsTheTask()
        {
            var task = Deal<QTEGame>(GameTaskState.PickupItem);
            var fan = Scenes.Get<ElteVan.Mimicry.Objects.Rotation>(Of<ActionSubtaskLocation>(task).GetComponent<FanController>(), "fanBlade");
            Assert.False(fan.enabled, "the station's fan stops while its task is to do");
            var game = Open<QTEGame>(task);
            // Only the local character's ability may be playing, not another player's.
            Assert.False(SceneSingleton<SpawnManager>.Instance.GetCharacter(PhotonNetwork.PlayerListOthers[0]).MiniGameAbility.Playing, "each character plays its own game");
            Until(() =>
            {
                PressTheShownKey();
                return !game.activeInHierarchy;
            }, 30);
            // The task's credit arrives after the view closes, so it is waited for separately.
            Until(() => task.completedActionCount == 1);
            Assert.Equal(GameTaskState.DoOtherActions, task.state);
            Assert.True(Of<ActionSubtaskLocation>(task).Completed && fan.enabled);
            Assert.Equal("finishClip", Of<ActionSubtaskLocation>(task).GetComponent<AudioSource>().clip.name);
            UntilShown("RewardPanel/amountText \"+10\"");
            Assert.Contains("TaskPanel/TaskLine(Clone) \"Tasks/", Host.Screen());
            Assert.Contains("CommonMessagePanel/MessageLine(Clone) \"Tasks/FanController/Take\"", Host.Screen());
            // The progress panel has one child for each task needed for victory.
            Assert.Equal(SceneSingleton<TaskManager>.Instance.CurrentConfig.victoryTaskCount, GameHost.Find("CommonProgressPanel").transform.childCount);
        }

        [Fact]
        public void G6_CancelledGameClosesItsViewWithoutCredit()
        {
            var task = Deal<QTEGame>();
            var game = Open<QTEGame>(task);
            Host.Wait(0.2f);
            Host.Execute("press CancelMiniGame");
            // The view must close and the ability must stop playing. The later wait gives any late
            // credit time to show up.
            Until(() => !game.activeInHierarchy && !Local.MiniGameAbility.Playing);
            Host.Wait(1);
            Assert.Equal(0, task.completedActionCount);
            Assert.False(Of<ActionSubtaskLocation>(task).Completed);
        }

        /// <summary>
        /// The player takes the task's item to its apply location if the task starts there, then
        /// uses the task's station, whose task data names the game T; the host opens T's view.
        /// </summary>
        private GameObject Open<T>(GameTask task) where T : BaseMiniGame
        {
            // Only a task that starts in the pickup state goes through the pickup and apply
            // locations first, waiting for each state change.
            if (task.state == GameTaskState.PickupItem)
            {
                Host.Wait(0.1f);
                InteractAt(Of<PickupSubtaskLocation>(task));
                Until(() => task.state == GameTaskState.ApplyItem);
                InteractAt(Of<ApplySubtaskLocation>(task));
                Until(() => task.state == GameTaskState.DoFirstAction);
            }
            var station = Of<ActionSubtaskLocation>(task);
            Host.Wait(0.1f);
            // The station is used only once it is active and lets the local character interact.
            Until(() => station.IsActive && station.CanInteract(Local.GameObject));
            InteractAt(station);
            // The game's view is the child named View of the first object of type T.
            var view = UnityEngine.Object.FindObjectOfType<T>().transform.Find("View").gameObject;
            Until(() => view.activeInHierarchy);
            return view;
        }

        [Fact]
        public void G28_QTEGameEndsSoonerWithEachPress()
        {
            var model = Play<QTEGame>();
            Host.Wait(5);
            // Five seconds in, the game must still be playing without any presses.
            Assert.True(model.Playing, "the bars fill over 30 s");
            // A key shown from its start: one near its end hides before the presses.
            Until(() => !ShownKey.enabled, 2);
            Until(() => ShownKey.enabled, 2);
            // After the key reappears, a short wait passes before the presses.
            Host.Wait(0.4f);
            for (var i = 0; i < 12; i++)
            {
                PressTheShownKey();
            }
            Host.Wait(2);
            Assert.True(model.Completed && !model.Playing);
        }

        /// <summary>
        /// The key label is found even on an inactive view.
        /// </summary>
        private static UnityEngine.UI.Text ShownKey => Scenes.Get<UnityEngine.UI.Text>(UnityEngine.Object.FindObjectOfType<QTEGameViewSteam>(true), "speedButtonText");

        /// <summary>
        /// Presses the key the QTE game's keyboard view shows, while it shows one.
        /// </summary>
        private void PressTheShownKey()
        {
            // Nothing is pressed while the label is hidden.
            if (ShownKey.enabled)
            {
                Host.Execute("press " + ShownKey.text);
            }
        }

        [Fact]
        public void G21_DisableSecuritySystemTakesThePasswordOfTheHint()
        {
            var model = Play<DisableSecuritySystem>();
            Click("Key1", "Confirm");
            Host.Wait(2);
            Assert.False(model.Completed);
            // After the wrong password, the view's first text field is cleared.
            Assert.Equal("", UnityEngine.Object.FindObjectOfType<DisableSecuritySystemView>().GetComponentsInChildren<TMPro.TextMeshProUGUI>()[0].text);
            // Key4 then Key2 is the password the hint gives.
            Click("Key4", "Key2", "Confirm");
            UntilDone(model);
        }

        [Fact]
        public void G25_MineBuildingCodeIsFoundByTrialAndError()
        {
            var model = Play<MineBuilding>();
            var code = new System.Collections.Generic.List<int>();
            // The code is built one digit at a time, up to four digits, while the game is playing.
            while (model.Playing && code.Count < 4)
            {
                foreach (var digit in Enumerable.Range(1, 9).Except(code))
                {
                    // The known digits are re-entered, followed by each unused digit from 1 to 9.
                    // A digit whose button then turns non-interactable is taken as the next one.
                    // For example, with [3] known, the clicks are Key3 then Key1, then Key3 then
                    // Key2, and so on.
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
            // Exactly two buttons start in a colour other than gray.
            Assert.Equal(2, buttons.Count(x => x.CurrentColor != ComputerButton.ButtonColor.Gray));
            // Any button that is neither gray nor green is clicked, up to 200 clicks in all.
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
            // This press order is wrong and starts the sequence again, so the game keeps playing.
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
            // Waiting 21 idle seconds lets the timer run out.
            Host.Wait(21);
            Assert.True(model.Playing && !model.Completed, "time ran out: the game starts again, not completed");
            var tanks = UnityEngine.Object.FindObjectsOfType<FuelTank>();
            Until(() =>
            {
                // Check is clicked while a tank shows the green sprite and is not yet a success.
                if (tanks.Any(x => x.GetComponentInChildren<UnityEngine.UI.Image>().sprite.name == "green" && !x.IsSuccess))
                {
                    Click("Check");
                }
                return model.Completed && !model.Playing;
            });
        }

        /// <summary>
        /// The game T opened from its task's station on the map whose task data names it.
        /// </summary>
        private MiniGameAbility Play<T>() where T : BaseMiniGame
        {
            Open<T>(Deal<T>());
            return Local.MiniGameAbility;
        }

        private void Click(params string[] paths)
        {
            foreach (var path in paths)
            {
                // Every path gets the View/ prefix before being sent as a click.
                Host.Execute("click View/" + path);
            }
        }

        private void UntilDone(MiniGameAbility model) => Until(() => model.Completed && !model.Playing);

        /// <summary>
        /// Starts a match on the map with T's task; as at a round's start, the master deals the
        /// tasks again until T's task is among them (in the given state).
        /// </summary>
        private GameTask Deal<T>(GameTaskState? state = null) where T : BaseMiniGame
        {
            // The first map whose game list contains T is used, along with the station paired with
            // T there.
            var map = Data.MapGames.First(x => x.Value.Any(game => game.Game == typeof(T)));
            var name = map.Value.First(game => game.Game == typeof(T)).Station;
            // Login runs on the engine thread, and its result and error callbacks do nothing.
            Host.Run(() => PlayFab.PlayFabClientAPI.LoginWithCustomID(new PlayFab.ClientModels.LoginWithCustomIDRequest { CustomId = "me", CreateAccount = true }, _ => { }, _ => { }));
            StartMatch(GameMode.Default, map.Key, 3, 1, "Monster");
            OthersLoad();
            var tasks = SceneSingleton<TaskManager>.Instance;
            // A task is dealt when its name equals the station name and, if a state was given, its
            // state matches too.
            GameTask Dealt() => tasks.Tasks.FirstOrDefault(x => x.name == name && (state == null || x.state == state));
            Until(() =>
            {
                if (Dealt() == null)
                {
                    // Tasks are reassigned only while the wanted task is missing.
                    Host.Run(tasks.AssignTasks);
                }
                return Dealt() != null;
            });
            return Dealt();
        }

        private static Photon.Realtime.Room Room => PhotonNetwork.CurrentRoom;
    }
}
