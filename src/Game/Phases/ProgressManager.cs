/*
 * Drives phase changes for a scene. On Awake it takes the BasePhaseStrategy components configured
 * for the current game mode and enables the one that matches the room's game phase. Whenever the
 * room's phase property changes, SetPhase disables the old strategy and enables the new one.
 * Player property changes, task updates, bot deaths, bot escapes, bot departures and inactive
 * player leaves all call the active strategy's UpdateStrategy. Kicks and unexpected disconnects
 * make the local client leave the match.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects.Weapons;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Phases
{
    public sealed class ProgressManager : SceneSingleton<ProgressManager>
    {
        /// <summary>
        /// Exactly one entry must match the current game mode, because Awake uses Single, which
        /// throws on zero or several matches.
        /// </summary>
        [SerializeField] private StrategyGameMode[] strategiesObjects;
        private static GameManager GameManager => Singleton<GameManager>.Instance;
        
        private readonly Subscriptions subscriptions = new Subscriptions();
        private BasePhaseStrategy[] strategies;
        private BasePhaseStrategy strategy;

        private void Awake()
        {
            logger.Log("Awake");

            // All BasePhaseStrategy components on the chosen object become the candidates.
            // SetPhase also uses Single, so each phase needs exactly one component.
            strategies = strategiesObjects.Single(x => x.gameMode == GameModeObjectsManager.CurrentGameMode)
                .strategyObject.GetComponents<BasePhaseStrategy>();

            // A player who is already kicked leaves instead, and no strategy is enabled.
            if (PhotonNetwork.LocalPlayer.IsKicked())
            {
                OnLocalPlayerKicked();
            }
            else
            {
                SetPhase(PhotonNetwork.CurrentRoom.GetGamePhase());
            }
        }
        
        public override void OnEnable()
        {
            base.OnEnable();

            // These subscriptions live from OnEnable until OnDisable, which calls UnsubscribeAll.
            subscriptions
                .Add(EventBus.Subscribe<UI.Events.CharacterKicked>(e => OnCharacterKicked(e.character)))
                .Add(EventBus.Subscribe<CharacterDead>(OnCharacterDead))
                .Add(EventBus.Subscribe<CharacterEscaped>(OnCharacterEscaped))
                .Add(EventBus.Subscribe<BotLeftRoom>(OnBotLeftRoom));
        }

        public override void OnRoomPropertiesUpdate(Hashtable changedProps)
        {
            if (changedProps.TryGetGamePhase(out var value))
            {
                SetPhase(value);
            }
        }
        
        private void SetPhase(GamePhase value)
        {
            // Repeating the current phase does nothing, so the active strategy is not disabled and
            // enabled again, for example when a property update repeats the phase set in Awake.
            if (strategy != null && strategy.Phase == value)
            {
                return;
            }
            
            logger.Log("SetPhase", value);
            
            if (strategy != null)
            {
                // The old strategy is disabled before the new one is enabled, so only one strategy
                // is enabled at a time.
                strategy.enabled = false;
            }

            strategy = strategies.Single(x => x.Phase == value);
            strategy.enabled = true;

            // Example: in round 2, entering Hatch sends event "start_phase_round_2" with the value
            // "Hatch".
            EventBus.Dispatch(new UserEvent($"start_phase_round_{GameManager.CurrentRound}", value.ToString()));

            // The kick check also runs after a phase change.
            if (PhotonNetwork.LocalPlayer.IsKicked())
            {
                OnLocalPlayerKicked();
            }
        }

        public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
            // Updates that only change ping are skipped, so they do not re-run the end-of-game
            // checks.
            if (changedProps.IsPingChanges()) return;

            strategy.UpdateStrategy();
        }

        public void OnTaskUpdate(SpawnedCharacter character, GameTask task)
        {
            // The task change is passed to the PlayFab handler before the strategy re-evaluates.
            PlayFabGameEventHandler.OnPlayerTaskStateChange(character, task);
            strategy.UpdateStrategy();
        }

        private void OnCharacterKicked(SpawnedCharacter character)
        {
            logger.Log("OnCharacterKicked", character.NickName);

            // A local kick returns early. Other characters go on to the bot removal and the
            // report-kick message, so a bot kicked for reports gets both.
            if (character.IsLocalPlayer)
            {
                OnLocalPlayerKicked();
                return;
            }

            if (character.IsBot)
            {
                OnBotKicked(character);
            }

            if (character.IsKicked(KickReason.Reports))
            {
                // The localized playerKicked text is used as a format string, with the nickname as
                // its first argument.
                var message = string.Format((string)GameManager.LocalizedStrings.playerKicked, character.NickName);
                SceneSingleton<MessageManager>.Instance.ShowSpecialMessage(SpecialMessageType.Kick, message);
            }
        }

        private async void OnLocalPlayerKicked()
        {
            // The wait of 16 frames lets the current frame's updates settle before the game is
            // finished for this client: it leaves for the menu, which tells why, and the others
            // play on. A report kick has its reason already; a kick without one is the timeout's.
            await UniTask.DelayFrame(16);
            GameManager.ReportManager.RecentKickReason = PhotonNetwork.LocalPlayer.IsKicked(KickReason.Reports) ? KickReason.Reports : KickReason.Timeout;
            GameManager.LeaveMatch();
        }

        private void OnBotKicked(SpawnedCharacter character)
        {
            SceneSingleton<SpawnManager>.Instance.RemoveBot(character);
        }

        private void OnCharacterDead(CharacterDead args)
        {
            // Only bot deaths cause a recheck here.
            if (args.character.IsBot)
            {
                strategy.UpdateStrategy();
            }
        }

        private void OnCharacterEscaped(CharacterEscaped args)
        {
            // Only bot escapes cause a recheck here.
            if (args.character.IsBot)
            {
                strategy.UpdateStrategy();
            }
        }

        private void OnBotLeftRoom()
        {
            strategy.UpdateStrategy();
        }
        
        public override void OnPlayerLeftRoom(Player otherPlayer)
        {
            logger.Log("OnPlayerLeftRoom", otherPlayer.NickName, otherPlayer.IsInactive ? "inactive" : "removed");

            // Only players who became inactive cause a recheck; players removed from the room do
            // not.
            if (otherPlayer.IsInactive)
            {
                strategy.UpdateStrategy();
            }
        }

        public override void OnDisconnected(DisconnectCause cause)
        {
            logger.Log("OnDisconnected", cause);

            // A disconnect caused by the client itself is ignored. Any other cause cancels ads and
            // leaves the match.
            if (cause == DisconnectCause.DisconnectByClientLogic) return;

            GameManager.AdsManager.CancelingAds = true;
            GameManager.LeaveMatch();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            subscriptions.UnsubscribeAll();
        }
    }

    /// <summary>
    /// Pairs a game mode with the object whose BasePhaseStrategy components ProgressManager uses
    /// for that mode.
    /// </summary>
    [Serializable]
    public class StrategyGameMode
    {
        public GameMode gameMode;
        public GameObject strategyObject;
    }
}
