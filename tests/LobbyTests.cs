using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Age;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The lobby's jobs on a signed-in account (signed in directly through UserService) and the
    /// in-process Photon server; rooms of other players are added to the server as they would
    /// be listed in its lobby.
    /// </summary>
    public class LobbyTests : EngineTest
    {
        private static MatchmakingController Matchmaking => MatchmakingController.Instance;

        [Fact]
        public void L1_QuickPlayJoinsTheBestRankedRoomOfTheLobby()
        {
            SignIn();
            Await(() => Matchmaking.ConnectToPhoton());
            OtherRoom("far", 8, 40, "de", AgeCategory.Adults);
            OtherRoom("near", 6, 1, SettingsManager.Instance.PreferredLanguage, AgeHelper.GetCategory(SettingsManager.Instance.Age));

            Await(() => Matchmaking.JoinOrCreateRandomRoom());

            Assert.Equal("near", PhotonNetwork.CurrentRoom.Name);
            Assert.Equal(7, PhotonNetwork.CurrentRoom.PlayerCount);
        }

        [Fact]
        public void RankingFiltersOutFullClosedOtherModeMapVersionAndKickedRooms()
        {
            SignIn();
            Await(() => Matchmaking.ConnectToPhoton());
            var map = SettingsManager.Instance.SelectedMap;
            OtherRoom("full", 9, 1).MaxPlayers = 1;
            OtherRoom("closed", 1, 1).IsOpen = false;
            OtherRoom("mode", 1, 1).CustomProperties.SetMode(GameMode.Deathmatch);
            OtherRoom("map", 1, 1).CustomProperties.SetMap(MapExtension.scenes.First(scene => scene != map));
            OtherRoom("version", 1, 1).CustomProperties.SetVersion(SemVer.Parse("0.1.0"));
            OtherRoom("kicked", 1, 1);
            var kicked = typeof(ElteVan.Mimicry.Game.Reports.ReportManager).GetField("kickedRooms", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            ((System.Collections.Generic.List<string>)kicked.GetValue(GameManager.Instance.ReportManager)).Add("kicked");

            Assert.Null(Await(() => Matchmaking.FindRandomRoom()));

            OtherRoom("fits", 3, 1);
            Assert.Equal("fits", Await(() => Matchmaking.FindRandomRoom()).Name);
        }

        [Fact]
        public void RankingWeighsAgeLevelLanguageAndFilling()
        {
            SignIn();
            Await(() => Matchmaking.ConnectToPhoton());
            var language = SettingsManager.Instance.PreferredLanguage;
            var age = AgeHelper.GetCategory(SettingsManager.Instance.Age);
            var other = Enum.GetValues<AgeCategory>().First(category => category != age);
            OtherRoom("level", 1, 49, language, age);
            OtherRoom("age", 1, 1, language, other);
            OtherRoom("language", 1, 1, language + "x", age);
            OtherRoom("empty", 1, 1, language, age);
            OtherRoom("filled", 7, 1, language, age);

            Assert.Equal("filled", Await(() => Matchmaking.FindRandomRoom()).Name);
            PhotonNetwork.Rooms.Remove("filled");
            Assert.Equal("empty", Await(() => Matchmaking.FindRandomRoom()).Name);
        }

        [Fact]
        public void L2_PlayWithFriendsCreatesAPrivateRoomByCodeAndShowsJoinErrors()
        {
            SignIn();
            Await(() => Matchmaking.ConnectToPhoton());

            var room = Await(() => Matchmaking.CreateRoom(false));

            Assert.Matches("^[0-9a-z]{5}$", room.Name);
            Assert.False(room.IsVisible);
            var code = room.Name;
            Await(() => Matchmaking.LeaveRoom());
            Until(() => PhotonNetwork.NetworkClientState == ClientState.ConnectedToMasterServer);
            OtherRoom(code, 1, 1);
            Await(() => Matchmaking.JoinRoom(code));
            Assert.Equal(code, PhotonNetwork.CurrentRoom.Name);
            Await(() => Matchmaking.LeaveRoom());
            Until(() => PhotonNetwork.NetworkClientState == ClientState.ConnectedToMasterServer);

            var missing = Assert.IsType<PhotonException>(Failure(() => Matchmaking.JoinRoom("zzzzz")));
            Assert.Equal(((short)ErrorCode.GameDoesNotExist, (string)GameManager.Instance.LocalizedStrings.gameDoesNotExist), ((short)missing.ErrorCode, missing.LocalizedMessage));
            OtherRoom("full0", 1, 1).MaxPlayers = 1;
            var full = Assert.IsType<PhotonException>(Failure(() => Matchmaking.JoinRoom("full0")));
            Assert.Equal(((short)ErrorCode.GameFull, (string)GameManager.Instance.LocalizedStrings.gameFull), ((short)full.ErrorCode, full.LocalizedMessage));
        }

        [Fact]
        public void L3_MapModeCellSetsTheModeAndMapTheNextRoomIsMadeWith()
        {
            SignIn();
            var menu = UnityEngine.Object.FindObjectOfType<SelectMapMenu>(true);
            menu.gameObject.SetActive(true);
            var cell = menu.GetComponentsInChildren<MapModeCell>().First(c => c.mode == GameMode.Default && c.map == SceneType.Space);

            cell.toggle.isOn = true;

            Assert.Equal((GameMode.Default, SceneType.Space), (SettingsManager.Instance.GameMode, SettingsManager.Instance.SelectedMap));
            Await(() => Matchmaking.ConnectToPhoton());
            var room = Await(() => Matchmaking.CreateRoom(true));
            Assert.Equal((GameMode.Default, SceneType.Space), (room.GetMode(), room.GetMap()));

            menu.GetComponentsInChildren<MapModeCell>().First(c => c.mode == GameMode.Deathmatch).toggle.isOn = true;
            Assert.Equal(GameMode.Deathmatch, SettingsManager.Instance.GameMode);
            Assert.True(GameManager.Instance.LevelManager.FilterMapScene(SceneType.School), "deathmatch takes any map");
        }

        [Fact]
        public void L4_TeamLobbyFillsWithBotsStartsTheCountdownChatsAndLeaves()
        {
            SignIn();
            Await(() => Matchmaking.ConnectToPhoton());
            Await(() => Matchmaking.CreateRoom(true));
            Host.Run(() => UnityEngine.Object.FindObjectOfType<Router>().Clear("/team"));

            UntilShown("playerCell0/playerLevelText");
            Host.Execute("click teamMenu/copyRoomCodeButton");
            Assert.Equal(PhotonNetwork.CurrentRoom.Name, GUIUtility.systemCopyBuffer);
            Host.Execute("click chatPanel/chatButton");
            Host.Execute("type teamChat/window/inputField hello idiot");
            Host.Execute("click teamChat/window/sendButton");
            UntilShown(": hello ");
            Assert.DoesNotContain("idiot", Host.Screen());

            UntilShown("playerCell8/playerNameText", 60);
            UntilShown("startMatchTimer/timer");
            Assert.Equal(8, ElteVan.Mimicry.Game.Spawn.SpawnManager.Instance.BotCount);
            Host.Execute("click teamMenu/backButton");
            UntilShown("leaveConfirmation/positiveButton");
            Host.Execute("click leaveConfirmation/positiveButton");
            Until(() => !PhotonNetwork.InRoom && UnityEngine.Object.FindObjectOfType<ElteVan.Mimicry.UI.Menus.Team.TeamMenu>() == null && UnityEngine.Object.FindObjectOfType<CharacterMenu>() != null);
        }

        [Fact]
        public void LobbyStartsWhenAllAreReadyAtTheFifthCharacter()
        {
            SignIn();
            Await(() => Matchmaking.ConnectToPhoton());
            Await(() => Matchmaking.CreateRoom(true));
            Host.Run(() => UnityEngine.Object.FindObjectOfType<Router>().Clear("/team"));
            UntilShown("playerCell0/playerLevelText");

            Host.Execute("click teamMenu/readyButton");
            var spawn = ElteVan.Mimicry.Game.Spawn.SpawnManager.Instance;
            Until(() => !PhotonNetwork.CurrentRoom.IsOpen, 30);
            Assert.Equal(4, spawn.BotCount);
        }

        /// <summary>
        /// Starts the game and signs a new guest in without the sign-in screen's preload, with
        /// the remote config and a look in place as the sign-in leaves them.
        /// </summary>
        private void SignIn()
        {
            var field = typeof(SceneManagerAsync).GetField("loadedScenes", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            ((System.Collections.IDictionary)field.GetValue(null)).Clear();
            Host.Start();
            UntilShown("authMenu/guestButton [button]");
            Await(() => UserService.LoginGuest());
            Host.Run(() =>
            {
                SceneSingleton<RemoteConfigManager>.Instance.Init();
                SkinManager.Instance.CurrentSkin = SkinManager.Instance.GetRandomSkinData();
            });
        }

        /// <summary>
        /// A room of other players on the server, listed in the lobby with the local settings'
        /// mode, map and version unless changed.
        /// </summary>
        private static Room OtherRoom(string name, int players, int level, string language = null, AgeCategory age = AgeCategory.Adults)
        {
            var properties = new Hashtable().SetVersion(SemVer.currentVersion).SetMode(SettingsManager.Instance.GameMode)
                .SetMap(SettingsManager.Instance.SelectedMap).SetMedLevel(level).SetPreferredLanguage(language).SetAgeCategory(age);
            var room = new Room(name, new RoomOptions
            {
                MaxPlayers = 9,
                CustomRoomProperties = properties,
                CustomRoomPropertiesForLobby = properties.Keys.Cast<string>().ToArray()
            });
            for (var i = 1; i <= players; i++)
            {
                room.Players[i] = new Player(i, "Other" + i, false);
            }
            PhotonNetwork.Rooms[name] = room;
            return room;
        }

        /// <summary>
        /// Runs the call on the frame loop and runs frames until its task ends.
        /// </summary>
        private T Await<T>(Func<Task<T>> call)
        {
            Task<T> task = null;
            Host.Run(() => task = call());
            Until(() => task.IsCompleted);
            return task.GetAwaiter().GetResult();
        }

        private void Await(Func<Task> call) => Await(async () =>
        {
            await call();
            return true;
        });

        private Exception Failure(Func<Task> call)
        {
            Task task = null;
            Host.Run(() => task = call());
            Until(() => task.IsCompleted);
            return task.Exception?.InnerException;
        }
    }
}
