/*
 * End-to-end match tests that drive a running game host through whole matches and their end
 * conditions. StartTasks, UntilPhase and UntilFinished poll the shared Photon room state, since
 * the phase and the finish reason live in room properties. Most tests start a match with
 * StartMatch, push it toward one ending by killing, damaging, moving or escaping characters inside
 * Host.Run, then wait for GamePhase.End and compare the stored FinishReason. The first test
 * instead runs a separate HostProcess from the guest login screen, feeds it scripted UI commands,
 * and checks its log output and saved data files.
 */
using System.Linq;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Character.AI;
using ElteVan.Mimicry.Game.Hatches;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using Xunit;

namespace Tests
{
    public partial class MatchTests : EngineTest
    {
        /// <summary>
        /// Read on every access, so it is null until the client joins a room; UntilPhase checks for
        /// that.
        /// </summary>
        private static Photon.Realtime.Room Room => PhotonNetwork.CurrentRoom;

        private static SpawnManager Spawn => SceneSingleton<SpawnManager>.Instance;

        [Fact]
        public void G1_GuestPlaysAMatchWithBotsFromTheLobbyToStatisticsAndBackToTheTeamAndStartsASecondMatch()
        {
            // Each Play call starts the host anew: V6 in the services tests sees launchCount 2
            // after two calls. Anything the second run needs, such as the guest account, must
            // therefore come from the data folder.
            using var host = new HostProcess();
            // The title switches the bots' sabotage stop off, so the monster's sabotage ends the round.
            System.IO.Directory.CreateDirectory(host.DataFolder);
            // The file goes into the data folder before the first Play, so the host already reads
            // this remote config on its first start.
            System.IO.File.WriteAllText(System.IO.Path.Combine(host.DataFolder, "playfab-title-data.json"), "{\"remote_config\": \"{\\\"maxBotCount\\\":8,\\\"spawnBotTime\\\":3,\\\"botSabotage\\\":false}\"}");
            // The first run only logs in as a guest and saves the name Bob; it stops at the next
            // button after saving.
            host.Play("until authMenu/guestButton [button]", "click authMenu/guestButton", "until characterEditorMenu/saveButton [button]",
                "type characterEditorMenu/nameInput Bob", "click characterEditorMenu/saveButton", "until contentPanel/nextButton");

            // The second run expects Bob on the character menu, then plays one match, returns to
            // the team menu after the statistics, readies up again and waits for a second match to
            // load.
            var output = host.Play("until characterMenu/playerNameText \"Bob\"", "click characterMenu/playButton", "until ageSelectAlert/confirmButton",
                "click characterMenu/ageSelectAlert/confirmButton", "until playerCell0/playerLevelText", "click teamMenu/readyButton",
                "wait 75", "wait 62", "press Sabotage", "until VictoryScreen/rateMatchText", "until StatisticsScreen", "until teamMenu/roomCodeText",
                "click teamMenu/readyButton", "wait 75", "until Player (Bob)/PlayerInfo/lvlText");

            Assert.Contains("SetPhase Loot", output);
            Assert.Contains("SetPhase Tasks", output);
            Assert.Contains("FinishReason: SabotageCompleted, GamePhase: End", output);
            Assert.Contains("PlayFabGameEventHandler: player_sabotage_complete {\"xp\":50,\"silver\":10", output);
            // Spaces are stripped so the check does not depend on how the store file is formatted.
            Assert.Contains("\"SL\":310", host.ReadData("playfab-store.json").Replace(" ", ""));
            // The search starts at the restart line, so the /team route must be logged after it;
            // if that line is missing, IndexOf gives -1 and the range throws instead of quietly
            // matching earlier output.
            Assert.Contains("Router: /team", output[output.IndexOf("Startup: Start after match finish (in room)")..]);
        }

        [Fact]
        public void G1_FivePlayersPlayThreeRoundsThenSeeTheStatistics()
        {
            // Four named remote players plus the local one make five players.
            StartMatch(GameMode.Default, SceneType.PolarBase, 3, 0, "Ann", "Ben", "Cid", "Dan");
            // Each pass must reach Loot again, so the match has to advance to a new round after
            // each MonstersDead finish, up to round 3.
            for (var round = 1; round <= 3; round++)
            {
                UntilPhase(GamePhase.Loot);
                Until(() => PhotonNetwork.LocalPlayer.IsGameLoaded());
                // Restarting the loot timer at 3 shortens the phase so the test does not wait out
                // its full length.
                Host.Run(() => SceneSingleton<ElteVan.Mimicry.Utility.Timer.TimerManager>.Instance.RestartTimer("LootPhase", 3));
                OthersLoad();
                Assert.Equal(round, GameManager.Instance.CurrentRound);
                // Killing the last remote player ends the round; the test expects MonstersDead
                // each time.
                Host.Run(() => PhotonNetwork.PlayerListOthers.Last().Kill(null));
                UntilFinished(FinishReason.MonstersDead);
            }
            UntilShown("StatisticsScreen/timerText");
        }

        [Fact]
        public void G2_PlayerAndBotsSpawnAtSeparateSpawnPoints()
        {
            StartMatch(GameMode.Default, SceneType.Space);
            // Five characters means four bots plus the local player; HasInstance is checked first
            // because the spawn manager exists only once the scene has loaded.
            Until(() => SceneSingleton<SpawnManager>.HasInstance && Spawn.GetCharacters().Length == 5, 30);

            var points = UnityEngine.Object.FindObjectsOfType<SpawnPoint>().Select(point => point.transform.position).ToArray();
            var positions = Spawn.GetCharacters().Select(character => character.Position).ToArray();
            Assert.All(positions, position => Assert.Contains(position, points));
            // Every position lies on a spawn point and all five differ, so no two characters share
            // a point.
            Assert.Equal(5, positions.Distinct().Count());
            Assert.Equal(4, Spawn.GetBots().Count);
            // The view ID stored on the local player must match the character the spawn manager
            // reports as local.
            Assert.Equal(PhotonNetwork.LocalPlayer.GetCharacterViewID(), Spawn.GetLocalCharacter().PhotonView.ViewID);
        }

        [Fact]
        public void G3_MonsterDeadEndsTheRoundForTheHumans()
        {
            StartTasks();
            // StartTasks has already made the local player the monster, so killing it ends the
            // round as MonstersDead.
            Host.Run(() => PhotonNetwork.LocalPlayer.Kill(null));
            UntilFinished(FinishReason.MonstersDead);
        }

        [Fact]
        public void G3_LastHumanOpensTheHatchAndEscapesThroughIt()
        {
            StartTasks();
            var bots = Spawn.GetBots();
            // All bots but the first are killed, which leaves one human and should open the Hatch
            // phase.
            Host.Run(() => bots.Skip(1).ToList().ForEach(bot => bot.Health.Damage(10000)));
            UntilPhase(GamePhase.Hatch);
            Assert.NotNull(SceneSingleton<HatchesManager>.Instance.GetActiveHatch());

            // That remaining bot then escapes through the active hatch.
            Host.Run(() => bots[0].GameObject.GetComponent<PunBot>().SetHatchEscaped(bots[0].Id));
            UntilFinished(FinishReason.HumansHatchEscaped);
        }

        [Fact]
        public void G3_HatchTimeRunsOutForTheHumans()
        {
            StartTasks();
            Host.Run(() => Spawn.GetBots().Skip(1).ToList().ForEach(bot => bot.Health.Damage(10000)));
            UntilPhase(GamePhase.Hatch);
            // The last live bot is moved to a fixed point at x = 400 and left there until the
            // hatch phase ends, which the test expects to finish as HumansDead.
            Host.Run(() => Spawn.GetBots()[0].GameObject.transform.position = new UnityEngine.Vector3(400, 0, 0));
            UntilFinished(FinishReason.HumansDead);
        }

        [Fact]
        public void G3_CompletedTasksOpenTheGateAndTheHumansEscape()
        {
            StartTasks();
            CompleteVictoryTasks();
            UntilPhase(GamePhase.Gate);

            // Every bot escapes through the gate, which the test expects to finish as
            // HumansGateEscaped.
            Host.Run(() => Spawn.GetBots().ForEach(bot => bot.GameObject.GetComponent<PunBot>().SetGateEscaped(bot.Id)));
            UntilFinished(FinishReason.HumansGateEscaped);
        }

        [Fact]
        public void G3_MonsterCompletesTheSabotage()
        {
            StartTasks();
            Host.Wait(61);
            Host.Execute("press Sabotage");
            // All bots are moved to the same fixed point so the sabotage can run to completion.
            Host.Run(() => Spawn.GetBots().ToList().ForEach(bot => bot.GameObject.transform.position = new UnityEngine.Vector3(400, 0, 0)));
            UntilFinished(FinishReason.SabotageCompleted);
        }

        [Fact]
        public void G3_SabotageEndingAfterAHumanEscapedThroughTheHatchFinishesAsAHatchEscape()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase, 3, 4, "Eve");
            var eve = PhotonNetwork.PlayerListOthers[0];
            // Both the local player and Eve's character must exist before Eve is marked loaded and
            // the local player is made the monster.
            Until(() => PhotonNetwork.LocalPlayer.IsGameLoaded() && Spawn.GetCharacter(eve) != null);
            Host.Run(() =>
            {
                eve.SetGameLoaded();
                PhotonNetwork.LocalPlayer.SetMonster();
            });
            UntilPhase(GamePhase.Tasks);
            Host.Wait(61);
            Host.Execute("press Sabotage");
            Host.Run(() => Spawn.GetBots().ToList().ForEach(bot => bot.GameObject.transform.position = new UnityEngine.Vector3(400, 0, 0)));
            // Eve escapes while the sabotage is under way; the expected result is a hatch escape,
            // not SabotageCompleted.
            Host.Run(() => eve.SetHatchEscaped());
            UntilFinished(FinishReason.HumansHatchEscaped);
        }

        private void StartTasks()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase);
            UntilPhase(GamePhase.Tasks);
            // Later tests press Sabotage or kill the local player, so the local player must be the
            // monster and tasks must exist before they go on.
            Until(() => PhotonNetwork.LocalPlayer.IsMonster() && SceneSingleton<TaskManager>.Instance.Tasks.Length > 0);
        }

        private void UntilFinished(FinishReason reason)
        {
            UntilPhase(GamePhase.End);
            // The reason is read from the room only after End is reached.
            Assert.Equal(reason, Room.GetFinishReason());
        }

        /// <summary>
        /// Room is checked first because it stays null until the client has joined a room; the wait
        /// allows up to 60.
        /// </summary>
        private void UntilPhase(GamePhase phase) => Until(() => Room != null && Room.IsGamePhase(phase), 60);
    }
}
