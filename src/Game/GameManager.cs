/*
 * Coordinates a networked Photon match. The master client closes the room and tells every
 * non-kicked player by RPC to start. Each client then resets its per-match state and loads the
 * room's map, after which the master opens a round by writing a new game id and the Loot phase.
 * FinishRound either resets every IResettable object and lets the master start the next round, or
 * ends the match, where the master broadcasts FinishMatchRPC and rotates the map. The class also
 * hands the master role away on pause, publishes the local ping, and exposes the scene's managers
 * to other code.
 */
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Ads;
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Photon.Events;
using ElteVan.Mimicry.UI;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.FadeScreen;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.User.Steam;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.Utility.Notifications;
using ElteVan.Mimicry.Utility.Security;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Vibration;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ElteVan.Mimicry.Game
{

    /// <summary>
    /// Main manager that interacts with all processes that happen in a match scene.
    /// </summary>
    public class GameManager : Singleton<GameManager>
    {

        // Inspector

        [SerializeField]
        private Platform editorPlatform;

        [Header("Managers")]

        [SerializeField]
        private AdsManager adsManager;

        [SerializeField]
        private LevelManager levelManager;

        [SerializeField]
        private FadeManager fadeManager;

        [SerializeField]
        private ReportManager reportManager;

        [SerializeField]
        private VolumeManager volumeManager;

        [SerializeField]
        private VoiceManager voiceManager;

        [SerializeField]
        private QualityManager qualityManager;

        [SerializeField]
        private LocalizedStrings localizedStrings;

        [SerializeField]
        private FlagsManager flagsManager;

        [SerializeField]
        private LoadingHintManager loadingHintManager;

        
        [SerializeField]
        private Sprites sprites;
        
        [SerializeField]
        private SteamManager steamManager;

        [SerializeField]
        private VibrationManager vibrationManager;

        // Fields

        private readonly Logger logger = Logger.Create<GameManager>(LogLevel.Trace);

        /// <summary>
        /// Zero-based counter local to this client: StartMatchRPC sets it to 0 and FinishRound
        /// increments it.
        /// </summary>
        private int roundIndex;
        /// <summary>
        /// Set by FinishMatchRPC and LeaveMatch and cleared by StartMatchRPC; FinishMatch checks it
        /// so the master broadcasts the end of a match only once.
        /// </summary>
        private bool isMatchFinished;

        // Properties

        public Platform EditorPlatform => editorPlatform;

        /// <summary>
        /// Always Standalone; the editorPlatform field plays no part here.
        /// </summary>
        public Platform Platform => Platform.Standalone;

        public Sprites Sprites => sprites;

        public AdsManager AdsManager => adsManager;

        public LevelManager LevelManager => levelManager;

        public FadeManager FadeManager => fadeManager;

        public ReportManager ReportManager => reportManager;

        public VolumeManager VolumeManager => volumeManager;

        public VoiceManager VoiceManager => voiceManager;

        public QualityManager QualityManager => qualityManager;

        public LocalizedStrings LocalizedStrings => localizedStrings;

        public FlagsManager FlagsManager => flagsManager;

        public LoadingHintManager LoadingHintManager => loadingHintManager;
        
        public SteamManager SteamManager => steamManager;

        public VibrationManager VibrationManager => vibrationManager;

        public INotificationManager NotificationManager => EmptyNotificationManager.Instance;

        /// <summary>
        /// One-based for display: roundIndex 0 gives round 1.
        /// </summary>
        public int CurrentRound => roundIndex + 1;

        public int CharacterMenuOpenCount { get; set; }

        public int MatchesPlayedCount { get; set; }

        public bool IsSpecialOfferShown { get; set; }

        public bool IsMatchFinished => isMatchFinished;

        public bool IsNewCharacter { get; set; }

        // Methods

        private void Start()
        {
            // Each detector reports to the matching ReportManager method.
            ObscuredCheatingDetector.StartDetection(reportManager.ReportObscuredCheatingDetected);
            SpeedHackDetector.StartDetection(reportManager.ReportSpeedHackDetected);
            DirectCallDetector.StartDetection(reportManager.ReportDirectCallDetected);
        }

        /// <summary>
        /// Invokes whenever the game is paused.
        /// </summary>
        /// <param name="pauseStatus">If the game is paused.</param>
        private void OnApplicationPause(bool pauseStatus)
        {
            // Outside a room there is no master role or player property to update.
            if (!PhotonNetwork.InRoom)
                return;

            // Only pausing hands the master role away; resuming does not take it back.
            if (pauseStatus && PhotonNetwork.IsMasterClient)
                SwitchMasterClient();

            // The AFK flag mirrors the pause state. SendAllOutgoingCommands flushes it now instead
            // of waiting for the next network update, which a paused app may not reach.
            PlayerExtension.SetAfk(PhotonNetwork.LocalPlayer, pauseStatus);
            PhotonNetwork.SendAllOutgoingCommands();
        }

        /// <summary>
        /// Switch master client to another player.
        /// </summary>
        private void SwitchMasterClient()
        {
            // With no other active player, the master role stays here.
            if (PhotonNetworkExtension.ActivePlayersOthers.Length == 0)
                return;

            // Picks the non-AFK player with the lowest published ping. Example: pings 80, 40 (AFK)
            // and 60 select the 60 player. If all are AFK, FirstOrDefault yields null and nothing
            // changes.
            Player newMasterClient = PhotonNetworkExtension.ActivePlayersOthers
                .Where(x => !x.IsAfk()).OrderBy(x => x.GetPing())
                .FirstOrDefault();

            if (newMasterClient != null)
                PhotonNetwork.CurrentRoom.SetMasterClient(newMasterClient);
        }

        /// <summary>
        /// Invokes whenever the master client is switched.
        /// </summary>
        /// <param name="newMasterClient">New master client player.</param>
        public override void OnMasterClientSwitched(Player newMasterClient)
        {
            logger.Log(
                "OnMasterClientSwitched",
                newMasterClient.NickName,
                levelManager.CurrentScene,
                PhotonNetwork.CurrentRoom.GetGamePhase()
            );

            // Only the new master acts. In a match scene whose phase is still None, no round was
            // opened, so it opens one itself.
            if (PhotonNetwork.IsMasterClient)
            {
                if (levelManager.CurrentScene is SceneType.PolarBase or SceneType.School or SceneType.Space)
                {
                    if (PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.None))
                        StartRoundMaster();
                }
            }

            // Dispatched on every client, whether or not it became master.
            EventBus.Dispatch(new MasterClientSwitched());
        }

        /// <summary>
        /// Invokes whenever room properties are updated.
        /// </summary>
        /// <param name="changedProps">Changed properties.</param>
        public override void OnRoomPropertiesUpdate(Hashtable changedProps)
        {
            logger.Log("OnRoomPropertiesUpdate: [" + PhotonNetwork.CurrentRoom.Name + "] " + changedProps.ToRoomPropsString());
        }

        /// <summary>
        /// Invokes whenever player properties have been changed.
        /// </summary>
        /// <param name="targetPlayer">Target player.</param>
        /// <param name="changedProps">Changed properties.</param>
        public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
            logger.Log("OnPlayerPropertiesUpdate: [" + targetPlayer.NickName + "] " + changedProps.ToPlayerPropsString());
        }

        /// <summary>
        /// Starts a new photon match.
        /// </summary>
        public void StartMatch()
        {
            // Non-masters return silently.
            if (!PhotonNetwork.IsMasterClient) return;
            logger.Trace("StartMatch");

            // Closing the room stops new joins mid-match. Phase None lets StartRoundMaster's guard
            // pass once loading finishes.
            PhotonNetwork.CurrentRoom.IsOpen = false;
            PhotonNetwork.CurrentRoom.SetGamePhase(GamePhase.None);

            // Tell all players (except this one) to start new match
            foreach (Player player in PhotonNetworkExtension.PlayersOthers)
            {
                // Kicked players are neither reset nor told to start.
                if (player.IsKicked())
                    continue;

                player.Reset();
                // Passes the player's AFK flag, so an AFK client waits 500 ms in StartMatchRPC
                // before starting.
                photonView.RPC(nameof(StartMatchRPC), player, player.IsAfk());
            }

            // Humans are the active players; bots come from SpawnManager. Both are counted only
            // for the analytics events below.
            int humanCount = PhotonNetworkExtension.ActivePlayers.Length;
            int botCount = (int)SpawnManager.Instance.BotCount;

            // Start match for local player (the same as in StartMatchRPC but without delay)
            PhotonNetwork.LocalPlayer.Reset();
            // A direct local call instead of an RPC, with isAfk defaulting to false, so there is
            // no delay.
            StartMatchRPC();

            // Example: 3 humans and 2 bots give players_count_3, bots_count_2 and all_count_5.
            EventBus.Dispatch(new UserEvent("start_match", $"players_count_{humanCount}"));
            EventBus.Dispatch(new UserEvent("start_match", $"bots_count_{botCount}"));
            EventBus.Dispatch(new UserEvent("start_match", $"all_count_{humanCount + botCount}"));

            EventBus.Dispatch(new UserEvent("map", $"{PhotonNetwork.CurrentRoom.GetMap()}"));
            EventBus.Dispatch(new UserEvent("game_mode", $"{PhotonNetwork.CurrentRoom.GetMode()}"));
        }

        /// <summary>
        /// OnMatchStart runs before the delay and the kick check, so it fires even for a client
        /// that then returns.
        /// </summary>
        [PunRPC]
        private async void StartMatchRPC(bool isAfk = false)
        {
            logger.Trace(nameof(StartMatchRPC), isAfk);

            PlayFabGameEventHandler.OnMatchStart();

            // The delay comes before the kick check, so a kick arriving during the wait still
            // stops the start.
            if (isAfk)
                await Task.Delay(500);

            if (PhotonNetwork.LocalPlayer.IsKicked())
                return;

            // Per-match state is reset before the scene load, and the skin is taken from the local
            // player's human skin property.
            roundIndex = 0;
            isMatchFinished = false;
            SkinManager.Instance.CurrentSkin = PhotonNetwork.LocalPlayer.GetHumanSkin();

            // Not awaited, so the ping routine starts at once while the scene loads.
            StartMatchAsync();

            StartCoroutine(SetPingRoutine());
        }

        private async void StartMatchAsync()
        {
            // While another load is running, this call returns without loading or starting a
            // round.
            if (levelManager.LoadingState is LoadingSceneState.Processing)
                return;

            // Load match scene
            await levelManager.LoadLevel(PhotonNetwork.CurrentRoom.GetMap());

            // Only the master opens the round after loading; other clients follow the room's phase
            // change.
            if (PhotonNetwork.IsMasterClient)
                StartRoundMaster();
        }

        /// <summary>
        /// Called from StartMatchAsync, OnMasterClientSwitched and FinishRound; it only writes room
        /// properties.
        /// </summary>
        private void StartRoundMaster()
        {
            // Guards against starting twice, for example from both the load finishing and a master
            // client switch; only a room in phase None, or in End between rounds, gets a new round.
            if (PhotonNetwork.CurrentRoom.GetGamePhase() is not (GamePhase.None or GamePhase.End))
                return;

            // Format "N" gives 32 hex digits without hyphens. A fresh id is written before the
            // phase changes to Loot.
            string gameId = Guid.NewGuid().ToString("N");
            PhotonNetwork.CurrentRoom.SetGameId(gameId);
            PhotonNetwork.CurrentRoom.SetGamePhase(GamePhase.Loot);
        }

        /// <summary>
        /// Every 20 seconds, writes the local ping to a player property, which SwitchMasterClient
        /// reads to choose the new master. It stops once the client disconnects or leaves the room.
        /// </summary>
        private IEnumerator SetPingRoutine()
        {
            // Repeat while we are connected and in the room
            while (PhotonNetwork.IsConnected && PhotonNetwork.InRoom)
            {
                PhotonNetwork.LocalPlayer.SetPing(PhotonNetwork.GetPing());
                yield return new WaitForSeconds(20f);
            }
        }

        /// <summary>
        /// Finish round or match.
        /// </summary>
        public void FinishRound()
        {
            int humanCount = PhotonNetworkExtension.ActivePlayers.Length;

            ObscuredInt minPlayerCount = Configuration.minCharacterCount;
            // The match ends when too few humans remain or this was the last round. With 3 rounds,
            // indices 0 and 1 advance and index 2 finishes; a count of 0 or 1 ends after the first
            // round.
            int maxRound = PhotonNetwork.CurrentRoom.GetRoundCount();

            // Finish round or match
            if (humanCount < minPlayerCount || roundIndex >= maxRound - 1)
                FinishMatch();
            else
            {
                // Incremented before the resets. FindObjectsOfType with true also finds inactive
                // objects.
                roundIndex++;
                FindObjectsOfType<MonoBehaviour>(true).OfType<IResettable>()
                    .ForEach(resettable => resettable.Reset(), logger.Error);

                // Start new round for master client
                if (PhotonNetwork.IsMasterClient)
                {
                    // Players are reset before StartRoundMaster, which proceeds only if the phase
                    // is None or End.
                    PhotonNetworkExtension.Players.ForEach(player => player.Reset());
                    StartRoundMaster();
                }
            }
        }

        /// <summary>
        /// Shows statistics for each player.
        /// </summary>
        private void FinishMatch()
        {
            // Only the master acts, and the isMatchFinished guard stops a second broadcast within
            // one match.
            if (PhotonNetwork.IsMasterClient && !isMatchFinished)
            {
                // In PUN, RpcTarget.All also runs the method on the sender immediately, so the
                // guard flag is set here at once.
                photonView.RPC(nameof(FinishMatchRPC), RpcTarget.All);
                
                Room room = PhotonNetwork.CurrentRoom;
                // The phase goes back to None and the map advances to the next in rotation, so a
                // following StartMatch loads a new map and passes StartRoundMaster's guard.
                room.SetGamePhase(GamePhase.None);
                room.SetMap(LevelManager.GetNextMapScene(room.GetMap()));
                PhotonNetworkExtension.Players.ForEach(player => player.Reset());
                
                // Counted after players are reset, for the finish analytics events.
                int humanCount = PhotonNetworkExtension.ActivePlayers.Length;
                int botCount = (int)SpawnManager.Instance.BotCount;
                
                EventBus.Dispatch(new UserEvent("finish_match", $"players_count_{humanCount}"));
                EventBus.Dispatch(new UserEvent("finish_match", $"bots_count_{botCount}"));
                EventBus.Dispatch(new UserEvent("finish_match", $"all_count_{humanCount + botCount}"));
            }
        }

        [PunRPC]
        private void FinishMatchRPC()
        {
            // Runs on every client and marks the match finished before statistics are shown.
            isMatchFinished = true;
            EventBus.Dispatch(new StatisticsShown());
        }

        /// <summary>
        /// User leaves he game and goes back to menu.
        /// </summary>
        public void LeaveMatch()
        {
            logger.Log(nameof(LeaveMatch));
            // Marks this client's match finished before it departs.
            isMatchFinished = true;

            // LoadMenu does not await the scene load, so LeaveRoom runs while the menu is still
            // loading.
            PhotonNetwork.LocalPlayer.Reset();
            LoadMenu();

            PhotonNetwork.LeaveRoom();
        }

        /// <summary>
        /// Loads menu scene.
        /// </summary>
        public void LoadMenu()
        {
            // Counts every call, including leaving a match early.
            MatchesPlayedCount++;

            // DontWait starts the load without awaiting it.
            LevelManager.LoadLevel(SceneType.Menu).DontWait(); // Load menu scene
        }
    }

}
