/*
 * Lobby tests come in two styles. The numbered L tests run a separate HostProcess on a console
 * script that signs up a guest named Bob, and then search the output for log lines. The other
 * tests sign in directly on the test host, place rooms in PhotonNetwork.Rooms through OtherRoom,
 * and call MatchmakingController with Await. These check room ranking, the game-full error, the
 * automatic start with bots, and voice muting.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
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
    /// The lobby's jobs L1–L4 through the host's console; its rules on a signed-in account (signed in
    /// directly through UserService) and the in-process Photon server, where rooms of other players
    /// are added to the server as they would be listed in its lobby.
    /// </summary>
    public class LobbyTests : EngineTest
    {
        private static MatchmakingController Matchmaking => MatchmakingController.Instance;

        /// <summary>
        /// Takes a new guest through the character editor and three content pages, and stops once
        /// the play button can be clicked. Every Play script runs after it.
        /// </summary>
        private static readonly string[] SignUpToCharacter =
        {
            "until authMenu/guestButton [button]", "click authMenu/guestButton", "until characterEditorMenu/saveButton [button]",
            "type characterEditorMenu/nameInput Bob", "click characterEditorMenu/saveButton", "until contentPanel/nextButton",
            "click contentPanel/nextButton", "click contentPanel/nextButton", "click contentPanel/nextButton",
            "click completedPanel/completedButton", "until characterMenu/playButton [button]"
        };

        /// <summary>
        /// An age of 14 falls into the Teenagers category, which L1 checks; the script ends when
        /// cell 0 shows Bob.
        /// </summary>
        private static readonly string[] PlayAtFourteen =
        {
            "click characterMenu/playButton", "until ageSelectAlert/ageSlider", "slide ageSelectAlert/ageSlider 14",
            "click ageSelectAlert/confirmButton", "until playerCell0/playerNameText \"Bob\""
        };

        private static string Play(params string[] lines)
        {
            // Each call gets a process of its own, which is disposed after its output is returned.
            using var host = new HostProcess();
            return host.Play(SignUpToCharacter.Concat(lines).ToArray());
        }

        [Fact]
        public void L1_PlayButtonAsksTheAgeThenCreatesAPublicRoomWhenNoneFitsAndOpensTheTeamLobby()
        {
            var output = Play(PlayAtFourteen);

            // With an empty room list, no room fits, so a public room is created.
            Assert.Contains("MatchmakingController: OnRoomListUpdate 0", output);
            Assert.Contains("MatchmakingController: CreateRoom public", output);
            Assert.Contains("AgeCategory: " + AgeCategory.Teenagers, output);
            Assert.Contains("Router: /team", output);
            Assert.Contains("room_entrance item_value=play_button", output);
        }

        [Fact]
        public void RankingFiltersOutFullClosedOtherModeMapVersionAndKickedRooms()
        {
            SignIn();
            Await(() => Matchmaking.ConnectToPhoton());
            var map = SettingsManager.Instance.SelectedMap;
            // The full room is given 9 players but a maximum of 1.
            OtherRoom("full", 9, 1).MaxPlayers = 1;
            OtherRoom("closed", 1, 1).IsOpen = false;
            var other = MapExtension.scenes.First(scene => scene != map);
            OtherRoom("mode", 1, 1).CustomProperties.SetMode(GameMode.Deathmatch).SetMap(other);
            OtherRoom("map", 1, 1).CustomProperties.SetMap(other);
            OtherRoom("version", 1, 1).CustomProperties.SetVersion(SemVer.Parse("0.1.0"));
            OtherRoom("kicked", 1, 1);
            // The kicked room is recorded by adding its name to ReportManager's private
            // kickedRooms list through reflection.
            var kicked = typeof(ElteVan.Mimicry.Game.Reports.ReportManager).GetField("kickedRooms", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            ((System.Collections.Generic.List<string>)kicked.GetValue(GameManager.Instance.ReportManager)).Add("kicked");

            // Every room breaks one rule, so no room is found.
            Assert.Null(Await(() => Matchmaking.FindRandomRoom()));

            OtherRoom("fits", 3, 1);
            Assert.Equal("fits", Await(() => Matchmaking.FindRandomRoom()).Name);
            SettingsManager.Instance.GameMode = GameMode.Deathmatch;
            // Switching the local mode alone turns the choice from fits to the Deathmatch room.
            Assert.Equal("mode", Await(() => Matchmaking.FindRandomRoom()).Name);
        }

        [Fact]
        public void RankingWeighsAgeLevelLanguageAndFilling()
        {
            SignIn();
            Await(() => Matchmaking.ConnectToPhoton());
            var language = SettingsManager.Instance.PreferredLanguage;
            var age = AgeHelper.GetCategory(SettingsManager.Instance.Age);
            var other = Enum.GetValues<AgeCategory>().First(category => category != age);
            // Each room differs from the player in one way only: level 49, another age category,
            // another language, or 7 players against 1.
            OtherRoom("level", 1, 49, language, age);
            OtherRoom("age", 1, 1, language, other);
            OtherRoom("language", 1, 1, language + "x", age);
            OtherRoom("empty", 1, 1, language, age);
            OtherRoom("filled", 7, 1, language, age);

            // The fuller room wins. Once it is removed, the single-player room with matching
            // language, age and level ranks above the three that differ.
            Assert.Equal("filled", Await(() => Matchmaking.FindRandomRoom()).Name);
            PhotonNetwork.Rooms.Remove("filled");
            Assert.Equal("empty", Await(() => Matchmaking.FindRandomRoom()).Name);
            Await(() => Matchmaking.JoinOrCreateRandomRoom());
            // Joining adds the local player to the one already there, giving 2.
            Assert.Equal(("empty", 2), (PhotonNetwork.CurrentRoom.Name, PhotonNetwork.CurrentRoom.PlayerCount));
        }

        [Fact]
        public void JoiningAFullRoomShowsGameFull()
        {
            SignIn();
            Await(() => Matchmaking.ConnectToPhoton());
            OtherRoom("full0", 1, 1).MaxPlayers = 1;
            // A room with 1 of 1 players refuses the join with a PhotonException carrying GameFull
            // and the localized gameFull text.
            var full = Assert.IsType<PhotonException>(Failure(() => Matchmaking.JoinRoom("full0")));
            Assert.Equal(((short)ErrorCode.GameFull, (string)GameManager.Instance.LocalizedStrings.gameFull), ((short)full.ErrorCode, full.LocalizedMessage));
        }

        [Fact]
        public void L2_PlayWithFriendsCreatesARoomLeavesItAndAWrongCodeShowsItsError()
        {
            var output = Play("click characterMenu/playWithFriendsButton", "until ageSelectAlert/ageSlider", "click ageSelectAlert/confirmButton",
                "until playWithFriendsAlert/createButton", "click playWithFriendsAlert/createButton", "until playerCell0/playerNameText \"Bob\"",
                "screen", "click teamMenu/backButton", "until leaveConfirmation/positiveButton", "click leaveConfirmation/positiveButton",
                "until characterMenu/playWithFriendsButton [button]", "click characterMenu/playWithFriendsButton",
                "until playWithFriendsAlert/tokenInput", "type playWithFriendsAlert/tokenInput ZZZZZ", "click playWithFriendsAlert/joinButton",
                "until DefaultAlert/messageText \"gameDoesNotExist\"");

            // The code is read from the screen dump and must be five lowercase letters or digits.
            var code = Regex.Match(output, "teamMenu/roomCodeText \"([0-9a-z]{5})\"").Groups[1].Value;
            Assert.Contains($"MatchmakingController: OnJoinedRoom {code}", output);
            // The typed ZZZZZ is joined as zzzzz.
            Assert.Contains("MatchmakingController: JoinRoom zzzzz", output);
            // Searching only after the leave click, with the newline, demands the exact /character
            // route and not a longer one.
            Assert.Contains("Router: /character\n", output.Substring(output.IndexOf("> click leaveConfirmation/positiveButton")));
        }

        [Fact]
        public void L3_SelectedMapShowsItsInfoAndMakesTheNextRoom()
        {
            // The School map is chosen and its info opened and closed before playing, then the
            // script waits for the team menu to name School.
            var output = Play(new[]
            {
                "click characterMenu/selectModeButton/button", "until selectMapMenu/DefaultSchoolCell/toggle", "toggle selectMapMenu/DefaultSchoolCell/toggle",
                "click DefaultSchoolCell/infoButton", "until mapInfoAlert", "screen", "click mapInfoAlert/closeButton", "click selectMapMenu/backButton",
                "until characterMenu/playButton [button]"
            }.Concat(PlayAtFourteen).Append("until teamMenu/mapInfoButton/mapNameText \"School\"").ToArray());

            Assert.Contains("Router: /character/select-map", output);
            Assert.Contains("mapInfoAlert/messageText \"SchoolDescription\"", output);
            Assert.Contains("Map: School", output);
            // The team menu scene that is added is named after the chosen map.
            Assert.Contains("AddScene TeamMenuSchool", output);
        }

        [Fact]
        public void L4_TeamLobbyChatsInvitesReportsAndCountsDownWhenFullOfBots()
        {
            // Copies the code, sends chat containing an abusive word, opens the invite help,
            // reports a player and waits for the start timer.
            var output = Play(PlayAtFourteen.Concat(new[]
            {
                "click teamMenu/copyRoomCodeButton", "until Notification/messageText \"teamCodeCopied\"",
                "click chatPanel/chatButton", "type teamChat/window/inputField hello idiot", "click teamChat/window/sendButton",
                "until teamChat/window/content \"Bob: hello *****\"",
                "click playerCell1/copyRoomInviteButton", "until teamInviteAlert/infoButton", "click teamInviteAlert/infoButton",
                "until DefaultAlert/messageText \"teamInviteHint\"", "click DefaultAlert/closeButton", "click teamInviteAlert/closeButton",
                "until playerCell1/playerLevelText", "click teamMenu/reportButton", "until reportAlert/reportButton",
                "click reportAlert/playerListContainer/playerItemPrefab(Clone)/selectButton", "toggle reportAlert/AbuseOption/toggle",
                "click reportAlert/reportButton", "until Notification/messageText \"userReported\"",
                "until startMatchTimer/timer", "screen"
            }).ToArray());

            // The abusive word is masked, both on screen and in the message sent.
            Assert.Contains("TeamChat: SendMessageRPC Bob hello *****", output);
            Assert.Contains("ReportManager: OnGroupDataChanged 1 reports", output);
            // Exactly 8 bot cells are appended to the team menu.
            Assert.Equal(8, Regex.Matches(output, "TeamMenu: AppendPlayerCell: BOT").Count);
            Assert.Contains("Timer StartMatch 6 is started", output);
            Assert.Contains("teamMenu/startMatchTimer/timer \"", output);
        }

        [Fact]
        public void LobbyStartsWhenAllAreReadyAtTheFifthCharacter()
        {
            SignIn();
            Await(() => Matchmaking.ConnectToPhoton());
            Await(() => Matchmaking.CreateRoom(true));
            // Clearing the router to /team opens the team menu without going through the menus.
            Host.Run(() => UnityEngine.Object.FindObjectOfType<Router>().Clear("/team"));
            UntilShown("playerCell0/playerLevelText");

            Host.Execute("click teamMenu/readyButton");
            var spawn = ElteVan.Mimicry.Game.Spawn.SpawnManager.Instance;
            Until(() => !PhotonNetwork.CurrentRoom.IsOpen, 30);
            // After the click the room closes within 30 s, with 4 bots spawned.
            Assert.Equal(4, spawn.BotCount);
        }

        [Fact]
        public void L4_ARemotePlayersCellShowsTheirVoiceAndItsSoundButtonMutesThem()
        {
            SignIn();
            Await(() => Matchmaking.ConnectToPhoton());
            Await(() => Matchmaking.CreateRoom(true));
            JoinOther("Eve");
            Host.Run(() => UnityEngine.Object.FindObjectOfType<Router>().Clear("/team"));
            UntilShown("playerCell1/playerNameText \"Eve\"");
            // Single requires exactly one cell for Eve; ?. skips cells that have no player.
            var cell = UnityEngine.Object.FindObjectsOfType<ElteVan.Mimicry.UI.Menus.Team.PlayerCell>().Single(cell => cell.Player?.NickName == "Eve");
            // Reads the private soundButton's current sprite each time it is called.
            Sprite Shown() => global::Host.Scenes.Get<UnityEngine.UI.Button>(cell, "soundButton").GetComponent<UnityEngine.UI.Image>().sprite;
            // Eve's cell starts with the unmuted sprite.
            Until(() => Shown() == global::Host.Scenes.Get<Sprite>(cell, "unmutedSprite"));

            Host.Execute("click playerCell1/soundButton");
            Until(() => Shown() == global::Host.Scenes.Get<Sprite>(cell, "mutedSprite"));
        }

        /// <summary>
        /// Starts the game and signs a new guest in without the sign-in screen's preload, with
        /// the remote config and a look in place as the sign-in leaves them.
        /// </summary>
        private void SignIn()
        {
            StartHost();
            Await(() => UserService.LoginGuest());
            Host.Run(() =>
            {
                // Runs on the host because it touches scene singletons.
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
            // Every property key is also listed for the lobby so that matchmaking can filter on
            // it. The language is null unless one is given.
            var properties = new Hashtable().SetVersion(SemVer.currentVersion).SetMode(SettingsManager.Instance.GameMode)
                .SetMap(SettingsManager.Instance.SelectedMap).SetMedLevel(level).SetPreferredLanguage(language).SetAgeCategory(age);
            // Rooms hold up to 9 players, and tests lower MaxPlayers afterwards when they need a
            // full room.
            var room = new Room(name, new RoomOptions
            {
                MaxPlayers = 9,
                CustomRoomProperties = properties,
                CustomRoomPropertiesForLobby = properties.Keys.Cast<string>().ToArray()
            });
            // Players take actor numbers 1 to players, so players of 0 gives an empty room.
            for (var i = 1; i <= players; i++)
            {
                room.Players[i] = new Player(i, "Other" + i, false);
            }
            // Assigning by name replaces any earlier room with the same name.
            PhotonNetwork.Rooms[name] = room;
            return room;
        }

        /// <summary>
        /// Starts the call on the host and waits for it to finish. It returns the first inner
        /// exception of the task's AggregateException, or null if the call succeeded.
        /// </summary>
        private Exception Failure(Func<Task> call)
        {
            Task task = null;
            Host.Run(() => task = call());
            Until(() => task.IsCompleted);
            return task.Exception?.InnerException;
        }
    }
}
