/*
 * Wraps Photon's callback-driven matchmaking in Task-returning methods. Each request (connect,
 * find a room, create or join, find friends, leave) cancels and replaces its TaskCompletionSource
 * field and starts a Photon call; the matching callback override later resolves, fails or cancels
 * that source. Connecting copies the user's profile into the local player's properties and loads
 * the matchmaking config that later ranks rooms. Random matchmaking joins the lobby, filters and
 * scores the listed rooms, then joins the best one or creates a public room. Inside a room the
 * master client keeps ranking room properties current, and a disconnect fails the pending connect,
 * find-room and join tasks at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Character.Upgrade;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Age;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.Utility.Logging;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using Photon.Voice.PUN;

namespace ElteVan.Mimicry.UI {
    public class MatchmakingController : SceneSingleton<MatchmakingController> {
        /// <summary>
        /// Alphabet for GenerateRoomId: 36 lowercase alphanumerics, so five symbols give 36^5 =
        /// 60,466,176 possible codes.
        /// </summary>
        const string RoomCodeSymbols = "0123456789abcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// Fallback used until the first connection and whenever the user service returns no
        /// config.
        /// </summary>
        static readonly MatchmakingConfig defaultConfig = new();
        static ReportManager ReportManager => GameManager.Instance.ReportManager;
        static LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;
        static SettingsManager SettingsManager => SettingsManager.Instance;
        static LevelManager LevelManager => GameManager.Instance.LevelManager;

        /// <summary>
        /// Every request replaces its promise field and cancels the previous one first, so a caller
        /// still awaiting an older request stops waiting instead of receiving a newer request's
        /// result.
        /// </summary>
        TaskCompletionSource<bool> connectPromise = new();
        TaskCompletionSource<RoomInfo> findRoomPromise = new();
        TaskCompletionSource<Room> joinRoomPromise = new();
        TaskCompletionSource<FriendInfo[]> findFriendsPromise = new();
        TaskCompletionSource<bool> leaveRoomPromise = new();
        /// <summary>
        /// Replaced on each master connection; supplies the ranking weights in RankRoom and the
        /// round count for new rooms.
        /// </summary>
        MatchmakingConfig matchmakingConfig = defaultConfig;
        /// <summary>
        /// Remembered so OnJoinRoomFailed can rejoin the same room; cleared after one rejoin
        /// attempt.
        /// </summary>
        string joiningRoomCode;
        /// <summary>
        /// Kept from the last CreateRoom so a retry after a name collision reuses identical
        /// options.
        /// </summary>
        RoomOptions roomOptions;

        /// <summary>
        /// The returned task is resolved by OnConnectedToMaster once the profile is pushed, failed
        /// by an authentication failure or disconnect, and cancelled at once if Photon refuses to
        /// start connecting or a newer call replaces it.
        /// </summary>
        public Task ConnectToPhoton() {
            logger.Trace(nameof(ConnectToPhoton));
            connectPromise.TrySetCanceled();
            connectPromise = new TaskCompletionSource<bool>();
            PhotonNetwork.AutomaticallySyncScene = false;
            var isConnecting = PhotonNetwork.ConnectUsingSettings();
            PhotonNetwork.GameVersion = SemVer.minCompatibleVersion.ToString();
            if (!isConnecting) connectPromise.SetCanceled();
            return connectPromise.Task;
        }

        /// <summary>
        /// Being async void, this cannot pass exceptions to a caller, so any failure while loading
        /// the profile is routed into connectPromise instead.
        /// </summary>
        public override async void OnConnectedToMaster() {
            logger.Trace(nameof(OnConnectedToMaster));
            try {
                await UserService.UpdatePremium();
                var localPlayer = PhotonNetwork.LocalPlayer;
                // Leftover custom properties are cleared before each value is set fresh.
                localPlayer.CustomProperties.Clear();
                localPlayer.NickName = await UserService.ColoredDisplayName.GetValue();
                localPlayer.SetPremium(await UserService.HasPremium.GetValue());
                localPlayer.SetFlag(await UserService.Flag.GetValue());
                localPlayer.SetLevel(await UserService.CurrentCharacterLevel.GetValue());
                localPlayer.SetSkills(await UserService.CharacterSkills.GetValue());
                localPlayer.SetHumanSkin(SkinManager.Instance.CurrentSkin);
                localPlayer.SetMonsterSkin(SkinManager.Instance.CurrentMonsterSkin);
                localPlayer.SetPreferredLanguage(SettingsManager.PreferredLanguage);
                localPlayer.SetMuted(false);
                localPlayer.SetAge(SettingsManager.Age);
                localPlayer.LocalProperties.Clear();
                // A null config from the user service falls back to the default.
                matchmakingConfig = await UserService.MatchmakingConfig.GetValue() ?? defaultConfig;
                logger.Log("Matchmaking config updated:", matchmakingConfig);
                // Resolving only after all property writes and the config load means callers can
                // rank rooms as soon as the connect task finishes.
                connectPromise.TrySetResult(true);
            }
            catch (Exception ex) {
                connectPromise.TrySetException(ex);
            }
        }

        public override void OnCustomAuthenticationFailed(string debugMessage) {
            logger.Error(nameof(OnCustomAuthenticationFailed), debugMessage);
            connectPromise.TrySetException(new PhotonException((short) ErrorCode.CustomAuthenticationFailed, debugMessage));
        }

        /// <summary>
        /// A null result from FindRandomRoom means no listed room passed FilterRoom, so a new
        /// public room is created instead.
        /// </summary>
        public async Task JoinOrCreateRandomRoom() {
            logger.Trace(nameof(JoinOrCreateRandomRoom));
            var room = await FindRandomRoom();
            if (room != null)
                await JoinRoom(room.Name);
            else
                await CreateRoom(true);
        }

        /// <summary>
        /// Joining the lobby leads to OnRoomListUpdate, which resolves this task with the
        /// best-ranked room or null.
        /// </summary>
        public Task<RoomInfo> FindRandomRoom() {
            logger.Trace(nameof(FindRandomRoom));
            findRoomPromise.TrySetCanceled();
            findRoomPromise = new TaskCompletionSource<RoomInfo>();
            if (!PhotonNetwork.JoinLobby()) findRoomPromise.SetCanceled();
            return findRoomPromise.Task;
        }

        /// <summary>
        /// A room qualifies only if it is open, uses the local game mode, has a map LevelManager
        /// accepts, has at least one free slot, runs a compatible version and is not one the user
        /// was kicked from.
        /// </summary>
        bool FilterRoom(RoomInfo room) =>
            room.IsOpen &&
            room.GetMode() == SettingsManager.GameMode &&
            LevelManager.FilterMapScene(room.GetMap()) &&
            room.PlayerCount < room.MaxPlayers &&
            room.IsCompatibleVersion() &&
            !ReportManager.IsKickedRoom(room.Name);


        /// <summary>
        /// Higher scores are better; the score is the sum of four weights taken from
        /// matchmakingConfig. The age weight is looked up by the room's age category in a table
        /// built for the local age. The level difference is scaled with 0 corresponding to the full
        /// levelWeight and 49 to zero. The language weight is all or nothing on an exact match. The
        /// filling weight maps player counts 1 through MaxPlayers - 1 onto 0 through fillingWeight,
        /// favouring fuller rooms.
        /// </summary>
        float RankRoom(RoomInfo room, int myLevel) {
            var ageCategory = room.GetAgeCategory();
            var ageWeight = AgeHelper.GetWeightsForAge(SettingsManager.Instance.Age, matchmakingConfig.ageWeight)[ageCategory];
            var levelWeight = Math.Abs(room.GetMedLevel() - myLevel).Scale(0, 49, matchmakingConfig.levelWeight, 0);
            var preferredLanguage = room.GetPreferredLanguage();
            var myLanguage = SettingsManager.Instance.PreferredLanguage;
            var languageWeight = preferredLanguage == myLanguage ? matchmakingConfig.languageWeight : 0;
            var playerCount = room.PlayerCount;
            var maxPlayerCount = room.MaxPlayers;
            var fillingWeight = ((float) playerCount).Scale(1, maxPlayerCount - 1, 0, matchmakingConfig.fillingWeight);
            return ageWeight + levelWeight + languageWeight + fillingWeight;
        }
        
        /// <summary>
        /// Compares b to a so Array.Sort orders rooms from highest to lowest rank.
        /// </summary>
        static int CompareRoomByRank((RoomInfo, float) a, (RoomInfo, float) b) => b.Item2.CompareTo(a.Item2);
        
        /// <summary>
        /// The room list can arrive several times, but only the first update settles the current
        /// promise because TrySetResult ignores later calls.
        /// </summary>
        public override async void OnRoomListUpdate(List<RoomInfo> roomList) {
            logger.Log("OnRoomListUpdate", roomList.Count);
            var myLevel = await UserService.CurrentCharacterLevel.GetValue();
            var rooms = roomList.Where(FilterRoom).Select(room => (room, RankRoom(room, myLevel))).ToArray();
            if (rooms.Length==0) findRoomPromise.TrySetResult(null);
            else {
                Array.Sort(rooms, CompareRoomByRank);
                // After the descending sort the first entry has the highest rank.
                var (bestRoom, rank) = rooms.First();
                logger.Log("The best room", bestRoom.Name, "has rank:", rank);
                findRoomPromise.TrySetResult(bestRoom);
            }
        }

        /// <summary>
        /// The returned task is resolved through OnJoinedRoom, since creating a room also joins it,
        /// or failed through OnCreateRoomFailed.
        /// </summary>
        public async Task<Room> CreateRoom(bool isPublic) {
            logger.Log("CreateRoom", isPublic ? "public" : "private");
            joinRoomPromise.TrySetCanceled();
            joinRoomPromise = new TaskCompletionSource<Room>();
            var roomName = GenerateRoomId();
            var level = await UserService.CurrentCharacterLevel.GetValue(); 
            // PlayerTtl of 10,000 ms keeps a departed player inactive for ten seconds so they can
            // rejoin. The lobby keys are the ones FilterRoom and RankRoom read from listed rooms;
            // the round count stays room-only. IsVisible false keeps a private room out of the
            // lobby list, reachable only by its code.
            roomOptions = new RoomOptions {
                MaxPlayers = (int) Configuration.maxCharacterCount,
                PlayerTtl = 10_000,
                CustomRoomProperties =
                    new Hashtable()
                        .SetVersion(SemVer.currentVersion)
                        .SetMode(SettingsManager.GameMode)
                        .SetGamePhase(GamePhase.None)
                        .SetPreferredLanguage(SettingsManager.PreferredLanguage)
                        .SetMedLevel(level)
                        .SetAgeCategory(AgeHelper.GetCategory(SettingsManager.Age))
                        .SetMap(LevelManager.GetNewMapScene())
                        .SetRoundCount(matchmakingConfig.roundCount),
                CustomRoomPropertiesForLobby = new[] {
                    nameof(RoomExtension.Version),
                    nameof(RoomExtension.MedLevel),
                    nameof(RoomExtension.PreferredLanguage),
                    nameof(RoomExtension.AgeCategory),
                    nameof(RoomExtension.Map),
                    nameof(RoomExtension.Mode)
                },
                PublishUserId = true,
                IsVisible = isPublic
            };
            // If Photon refuses the request, the promise is cancelled and the await throws a
            // cancellation.
            if (!PhotonNetwork.CreateRoom(roomName, roomOptions)) joinRoomPromise.TrySetCanceled();
            return await joinRoomPromise.Task;
        }

        public override void OnCreateRoomFailed(short returnCode, string message) {
            logger.Error(nameof(OnCreateRoomFailed), returnCode, message);
            // On a name collision the room is created again under a fresh code with the stored
            // options; the retry reports back through these same callbacks and the same promise.
            if (returnCode == (short) ErrorCode.GameIdAlreadyExists) {
                PhotonNetwork.CreateRoom(GenerateRoomId(), roomOptions);
            }
            else  {
                joinRoomPromise.TrySetException(new PhotonException(returnCode, message));
            }
        }

        string GenerateRoomId() {
            var sb = new StringBuilder();
            for (var i = 0; i < 5; i++) {
                sb.Append(RoomCodeSymbols.Random());
            }
            return sb.ToString();
        }

        /// <summary>
        /// A room the user was kicked from is refused with a localized error without contacting
        /// Photon.
        /// </summary>
        public Task<Room> JoinRoom(string roomCode) {
            logger.Trace(nameof(JoinRoom), roomCode);
            joinRoomPromise.TrySetCanceled();
            joinRoomPromise = new TaskCompletionSource<Room>();
            if (!ReportManager.IsKickedRoom(roomCode)) {
                joiningRoomCode = roomCode;
                if (!PhotonNetwork.JoinRoom(roomCode)) joinRoomPromise.SetCanceled();
            }
            else {
                joinRoomPromise.SetException(
                    new LocalizedException("User is blocked", Strings.userBlocked));
            }
            return joinRoomPromise.Task;
        }


        public override void OnJoinedRoom() {
            var room = PhotonNetwork.CurrentRoom;
            logger.Trace(nameof(OnJoinedRoom), room.Name, room.CustomProperties.ToRoomPropsString());
            var player = PhotonNetwork.LocalPlayer;
            logger.Trace(nameof(OnJoinedRoom), player.NickName, player.CustomProperties.ToPlayerPropsString());
            // A room on an incompatible version is left right away and the join fails with both a
            // technical and a localized message.
            if (!room.IsCompatibleVersion()) {
                LeaveRoom();
                var version = SemVer.currentVersion;
                var roomVersion = room.GetVersion();
                var technicalMessage = $"Client version {version} is not compatible with room version {roomVersion}";
                var userMessage = string.Format(Strings.versionsNotSame, version, roomVersion);
                joinRoomPromise.TrySetException(new LocalizedException(technicalMessage, userMessage));
                return;
            }
            
            joinRoomPromise.TrySetResult(room);
            // If the current master client is marked AFK, the newly joined local player takes over
            // as master.
            if (PhotonNetwork.MasterClient.IsAfk()) {
                room.SetMasterClient(PhotonNetwork.LocalPlayer);
            }
        }

        public override void OnJoinRoomFailed(short returnCode, string message) {
            logger.Error(nameof(OnJoinRoomFailed), returnCode, message);
            // This code means the user is still an inactive member of the room within its
            // PlayerTtl, so the room is rejoined instead of failing; the promise stays pending for
            // the rejoin's callbacks, and clearing the code limits this to one attempt.
            if (returnCode == (short) ErrorCode.JoinFailedFoundInactiveJoiner) {
                if (!string.IsNullOrEmpty(joiningRoomCode)) {
                    PhotonNetwork.RejoinRoom(joiningRoomCode);
                    joiningRoomCode = null;
                }
            }
            else {
                joinRoomPromise.TrySetException(new PhotonException(returnCode, message));
            }
        }

        public override void OnErrorInfo(ErrorInfo errorInfo) {
            logger.Error(nameof(OnErrorInfo), errorInfo.Info);
        }

        public override void OnPlayerEnteredRoom(Player newPlayer) {
            logger.Trace(nameof(OnPlayerEnteredRoom), newPlayer.NickName);
            // Only the master recomputes ranking properties, but every client dispatches the
            // event.
            if (PhotonNetwork.IsMasterClient) {
                UpdateRankingRoomPropertiesMaster();
            }

            EventBus.Dispatch(new PlayerEnteredRoom(newPlayer));
        }

        public override void OnPlayerLeftRoom(Player otherPlayer) {
            logger.Trace(nameof(OnPlayerLeftRoom), otherPlayer.NickName, otherPlayer.IsInactive ? "inactive" : "removed");

            // Handling runs only for players who went inactive; a player removed outright produces
            // just the trace line.
            if (otherPlayer.IsInactive) {
                if (PhotonNetwork.IsMasterClient) {
                    UpdateRankingRoomPropertiesMaster();
                }
                EventBus.Dispatch(new PlayerLeftRoom(otherPlayer));
            }
        }

        public override void OnDisconnected(DisconnectCause cause) {
            logger.Trace(nameof(OnDisconnected), cause);
            // Code -3 marks a disconnect; the same exception instance fails all three pending
            // promises.
            var exception = new PhotonException(-3, cause.ToString());
            connectPromise.TrySetException(exception);
            findRoomPromise.TrySetException(exception);
            joinRoomPromise.TrySetException(exception);
            EventBus.Dispatch(new LocalPlayerDisconnected(cause));
        }

        public Task LeaveRoom() {
            logger.Trace(nameof(LeaveRoom));
            leaveRoomPromise.TrySetCanceled();
            leaveRoomPromise = new TaskCompletionSource<bool>();
            if (!PhotonNetwork.LeaveRoom()) leaveRoomPromise.SetCanceled();
            // Voice is disconnected whether or not Photon accepted the leave request; the task
            // completes in OnLeftRoom.
            PunVoiceClient.Instance.Disconnect();
            return leaveRoomPromise.Task;
        }

        public override void OnLeftRoom() {
            logger.Trace(nameof(OnLeftRoom));
            leaveRoomPromise.TrySetResult(true);
        }

        public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) {
            if (changedProps.TryGetStatus(out var status)) {
                EventBus.Dispatch(new PlayerStatusChanged(targetPlayer));
            }

            // Only the master rewrites room properties, and only when the changed keys affect
            // ranking.
            if (PhotonNetwork.IsMasterClient) {
                if (changedProps.HasRankingRelatedChanges()) {
                    UpdateRankingRoomPropertiesMaster();
                }
            }
        }

        /// <summary>
        /// Recomputes the lobby-visible ranking properties from active players. Language and age
        /// category take the most common value; ties go to the first value seen, because
        /// OrderByDescending is stable. The level is the median: for levels 3, 5, 8, 10 the middle
        /// index is 2 and the median is (5 + 8) / 2 = 6.5; for 3, 5, 8 it is 5.
        /// </summary>
        void UpdateRankingRoomPropertiesMaster() {
            if (!PhotonNetwork.IsMasterClient) return;
            logger.Log(nameof(UpdateRankingRoomPropertiesMaster));
            
            var activePlayers = PhotonNetworkExtension.ActivePlayers;
            
            var preferredLanguage = activePlayers.Select(x => x.GetPreferredLanguage())
                .GroupBy(x => x).OrderByDescending(x => x.Count()).First();

            var levels = activePlayers.Select(x => x.GetLevel())
                .OrderBy(x => x).ToArray();
            var level = levels.Length / 2;
            var medLevel = (float) levels[level];
            if (levels.Length % 2 == 0) medLevel = (levels[level - 1] + levels[level]) / 2f;

            var age = activePlayers.Select(x => x.GetAge().GetCategory())
                .GroupBy(x => x).OrderByDescending(x => x.Count()).First();

            var props =
                new Hashtable()
                    .SetPreferredLanguage(preferredLanguage.Key)
                    .SetMedLevel(medLevel)
                    .SetAgeCategory(age.Key);

            PhotonNetwork.CurrentRoom.SetCustomProperties(props);
        }

        /// <summary>
        /// The returned task is completed by OnFriendListUpdate, or cancelled if Photon refuses the
        /// request.
        /// </summary>
        public async Task<FriendInfo[]> FindFriends(string[] friendsIds) {
            logger.Trace(nameof(FindFriends), friendsIds.Length);
            findFriendsPromise.TrySetCanceled();
            findFriendsPromise = new TaskCompletionSource<FriendInfo[]>();
            if (!PhotonNetwork.FindFriends(friendsIds)) findFriendsPromise.SetCanceled();
            return await findFriendsPromise.Task;
        }

        public override void OnFriendListUpdate(List<FriendInfo> friendList) {
            logger.Trace(nameof(OnFriendListUpdate), friendList.Count);
            findFriendsPromise.SetResult(friendList.ToArray());
        }
    }
}
