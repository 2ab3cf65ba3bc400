using System.Linq;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Spawn;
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
        public void G1_MatchRunsFromLoadingThroughTheRoundToStatisticsAndBackToTheMenu()
        {
            StartMatch(GameMode.Default, SceneType.School);
            UntilPhase(GamePhase.Tasks);
            Until(() => PhotonNetwork.LocalPlayer.IsMonster());

            Host.Run(() => Spawn.GetBots().ForEach(bot => bot.Health.Damage(10000)));
            UntilPhase(GamePhase.End);
            Assert.Equal(FinishReason.HumansDead, Room.GetFinishReason());
            UntilShown("VictoryScreen");
            UntilShown("StatisticsScreen", 60);
            Assert.True(Room.IsGamePhase(GamePhase.None));
            Until(() => UnityEngine.Object.FindObjectOfType<ElteVan.Mimicry.UI.Routing.Startup>() != null, 60);
            Assert.True(PhotonNetwork.InRoom, "the player stays in the room for the next match");
        }

        private void UntilPhase(GamePhase phase) => Until(() => Room != null && Room.IsGamePhase(phase), 60);

        /// <summary>
        /// Starts the game, connects the Photon stand-in, creates a room as master with the
        /// properties MatchmakingController sets, and starts the match as TeamMenu's master does.
        /// </summary>
        private void StartMatch(GameMode mode, SceneType map, int roundCount = 3, int bots = 4)
        {
            var log = new System.IO.StreamWriter("/tmp/match-log.txt") { AutoFlush = true };
            System.Console.SetOut(log);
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
