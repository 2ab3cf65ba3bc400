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
    public class MatchTests : EngineTest
    {
        private static Photon.Realtime.Room Room => PhotonNetwork.CurrentRoom;

        private static SpawnManager Spawn => SceneSingleton<SpawnManager>.Instance;

        [Fact]
        public void G1_GuestPlaysAMatchWithBotsFromTheLobbyToStatisticsAndBackToTheTeam()
        {
            using var host = new HostProcess();
            host.Play("until authMenu/guestButton [button]", "click authMenu/guestButton", "until characterEditorMenu/saveButton [button]",
                "type characterEditorMenu/nameInput Bob", "click characterEditorMenu/saveButton", "until rulesMenu/nextButton");

            var output = host.Play("until characterMenu/playerNameText \"Bob\"", "click characterMenu/playButton", "until ageSelectAlert/confirmButton",
                "click characterMenu/ageSelectAlert/confirmButton", "until playerCell0/playerLevelText", "click teamMenu/readyButton",
                "wait 75", "wait 62", "press Sabotage", "until VictoryScreen/rateMatchText", "until StatisticsScreen", "until teamMenu/roomCodeText");

            Assert.Contains("SetPhase Loot", output);
            Assert.Contains("SetPhase Tasks", output);
            Assert.Contains("FinishReason: SabotageCompleted, GamePhase: End", output);
            Assert.Contains("PlayFabGameEventHandler: player_sabotage_complete {\"xp\":50,\"silver\":10", output);
            Assert.Contains("\"SL\":10", host.ReadData("playfab-store.json").Replace(" ", ""));
            Assert.Contains("Router: /team", output[output.IndexOf("Startup: Start after match finish (in room)")..]);
        }

        [Fact]
        public void G2_PlayerAndBotsSpawnAtSeparateSpawnPoints()
        {
            StartMatch(GameMode.Default, SceneType.Space);
            Until(() => SceneSingleton<SpawnManager>.HasInstance && Spawn.GetCharacters().Length == 5, 30);

            var points = UnityEngine.Object.FindObjectsOfType<SpawnPoint>().Select(point => point.transform.position).ToArray();
            var positions = Spawn.GetCharacters().Select(character => character.Position).ToArray();
            Assert.All(positions, position => Assert.Contains(position, points));
            Assert.Equal(5, positions.Distinct().Count());
            Assert.Equal(4, Spawn.GetBots().Count);
            Assert.Equal(PhotonNetwork.LocalPlayer.GetCharacterViewID(), Spawn.GetLocalCharacter().PhotonView.ViewID);
        }

        [Fact]
        public void G3_MonsterDeadEndsTheRoundForTheHumans()
        {
            StartTasks();
            Host.Run(() => PhotonNetwork.LocalPlayer.Kill(null));
            UntilFinished(FinishReason.MonstersDead);
        }

        [Fact]
        public void G3_LastHumanOpensTheHatchAndEscapesThroughIt()
        {
            StartTasks();
            var bots = Spawn.GetBots();
            Host.Run(() => bots.Skip(1).ToList().ForEach(bot => bot.Health.Damage(10000)));
            UntilPhase(GamePhase.Hatch);
            Assert.NotNull(SceneSingleton<HatchesManager>.Instance.GetActiveHatch());

            Host.Run(() => bots[0].GameObject.GetComponent<PunBot>().SetHatchEscaped(bots[0].Id));
            UntilFinished(FinishReason.HumansHatchEscaped);
        }

        [Fact]
        public void G3_HatchTimeRunsOutForTheHumans()
        {
            StartTasks();
            Host.Run(() => Spawn.GetBots().Skip(1).ToList().ForEach(bot => bot.Health.Damage(10000)));
            UntilPhase(GamePhase.Hatch);
            UntilFinished(FinishReason.HumansDead);
        }

        [Fact]
        public void G3_CompletedTasksOpenTheGateAndTheHumansEscape()
        {
            StartTasks();
            var tasks = SceneSingleton<TaskManager>.Instance;
            Host.Run(() =>
            {
                foreach (var task in tasks.Tasks.Take(tasks.CurrentConfig.victoryTaskCount))
                {
                    task.state = GameTaskState.Completed;
                    SceneSingleton<ProgressManager>.Instance.OnTaskUpdate(Spawn.GetLocalCharacter(), task);
                }
            });
            UntilPhase(GamePhase.Gate);

            Host.Run(() => Spawn.GetBots().ForEach(bot => bot.GameObject.GetComponent<PunBot>().SetGateEscaped(bot.Id)));
            UntilFinished(FinishReason.HumansGateEscaped);
        }

        [Fact]
        public void G3_MonsterCompletesTheSabotage()
        {
            StartTasks();
            Host.Wait(61);
            Host.Execute("press Sabotage");
            UntilFinished(FinishReason.SabotageCompleted);
        }

        private void StartTasks()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase);
            UntilPhase(GamePhase.Tasks);
            Until(() => PhotonNetwork.LocalPlayer.IsMonster() && SceneSingleton<TaskManager>.Instance.Tasks.Length > 0);
        }

        private void UntilFinished(FinishReason reason)
        {
            UntilPhase(GamePhase.End);
            Assert.Equal(reason, Room.GetFinishReason());
        }

        private void UntilPhase(GamePhase phase) => Until(() => Room != null && Room.IsGamePhase(phase), 60);

        /// <summary>
        /// Starts the game, connects the Photon stand-in, creates a room as master with the
        /// properties MatchmakingController sets, and starts the match as TeamMenu's master does.
        /// </summary>
        private void StartMatch(GameMode mode, SceneType map, int roundCount = 3, int bots = 4)
        {
            ResetScenes();
            Host.Start();
            UntilShown("authMenu/guestButton [button]");
            Host.Run(() => PhotonNetwork.ConnectUsingSettings());
            Until(() => PhotonNetwork.NetworkClientState is ClientState.ConnectedToMasterServer or ClientState.JoinedLobby);
            Host.Run(() => PhotonNetwork.CreateRoom("match", new RoomOptions
            {
                MaxPlayers = 9,
                PlayerTtl = 10_000,
                CustomRoomProperties = new Hashtable().SetVersion(SemVer.currentVersion).SetMode(mode).SetGamePhase(GamePhase.None).SetMap(map).SetRoundCount(roundCount)
            }));
            Until(() => PhotonNetwork.InRoom);
            Host.Run(() => PhotonNetwork.LocalPlayer.SetHumanSkin(new ElteVan.Mimicry.Character.Skins.SkinData()));
            Host.Run(() => PhotonNetwork.LocalPlayer.SetMonsterSkin(ElteVan.Mimicry.Character.Monsters.MonsterType.Strong));
            Until(() => PhotonNetwork.LocalPlayer.GetHumanSkin() != null);
            Host.Run(() => new UnityEngine.GameObject("SpawnManager").AddComponent<SpawnManager>());
            var roster = (System.Collections.Generic.Dictionary<string, BotInfo>)typeof(SpawnManager).GetField("m_Bots", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            roster.Clear();
            for (var i = 0; i < bots; i++)
            {
                roster["bot" + i] = new BotInfo { Id = "bot" + i, NickName = "Bot" + i, Flag = "ru", Level = 3, Skin = new ElteVan.Mimicry.Character.Skins.SkinData() };
            }
            Host.Run(() => GameManager.Instance.StartMatch());
        }

        private static void ResetScenes()
        {
            var field = typeof(SceneManagerAsync).GetField("loadedScenes", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            ((System.Collections.IDictionary)field.GetValue(null)).Clear();
        }
    }
}
