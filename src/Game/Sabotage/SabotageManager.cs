/*
 * Runs the room's sabotage cycle. It stays Unavailable until the master sees a monster property,
 * then charges down to Ready, becomes Active when a monster triggers it, and goes back to charging
 * once enough deactivation points are used. Transitions that concern everyone are decided on the
 * master client and pushed to all clients by RPC, while timer ticks update the local state through
 * TimerManager subscriptions. Points report interactions and finished countdowns through
 * OnPointEnabling and OnPointDisabled, and the shared pendingPointCount decides whether the
 * sabotage ends or the points reset. When the active timer runs out, the game finishes.
 */
using System.Linq;
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Audio.Events;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Objects;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Timer;
using Opsive.UltimateCharacterController.Audio;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Game.Sabotage
{
    [RequireComponent(typeof(PhotonView))]
    public class SabotageManager : SceneSingleton<SabotageManager>, IResettable
    {
        public SabotageDeactivationPoint[] Points => points;
        
        public SabotageState State => state;
        
        /// <summary>
        /// Fraction of charging done, from 0 to 1. With a 60 second duration and 15 seconds left, 1
        /// - 15/60 gives 0.75. ActivateRPC sets the timer back to full, so the value reads 0 while
        /// the sabotage is active.
        /// </summary>
        public float ChargingProgress => 1 - ((float)chargingTimer / (int)Configuration.sabotageChargingDuration);

        [SerializeField]
        private int requiredPointCount = 2;
        
        [SerializeField]
        private SabotageDeactivationPoint[] points;
        
        [SerializeField]
        private AudioManager audioManager;
        
        [SerializeField]
        private AudioClipSet sabotageActiveSound;

        private readonly Logger logger = Logger.Create<SabotageManager>(LogLevel.Info);
        
        private readonly Subscriptions subscriptions = new Subscriptions();
        
        private SabotageState state;

        private int chargingTimer;
        
        private int sabotageTimer;
        
        /// <summary>
        /// Counts points that were used and have not yet timed out in the current activation;
        /// Deactivate and Reset set it to 0.
        /// </summary>
        private int pendingPointCount;
        
        private TaskManager TaskManager => TaskManager.Instance;
        
        private MessageManager MessageManager => MessageManager.Instance;

        private TimerManager TimerManager => TimerManager.Instance;

        private void Start()
        {
            // Reset runs before subscribing, so the points and the state start from Unavailable.
            Reset();
            
            subscriptions
                .Add(TimerManager.OnTick("SabotageCharging", OnChargingProgress))
                .Add(TimerManager.OnTick("SabotageActive", OnSabotageProgress));
        }

        private void Update()
        {
            // Only a local, alive, non-stunned monster in classic mode, with the sabotage Ready,
            // can send the request; the master checks Ready again before activating.
            if (RewiredController.GetButtonDown("Sabotage") && GameModeObjectsManager.IsClassic && state == SabotageState.Ready &&
                PhotonNetwork.LocalPlayer.IsAliveMonster() && !PhotonNetwork.LocalPlayer.IsStunned())
            {
                photonView.RPC(nameof(ActivateMasterRPC), RpcTarget.MasterClient);
                    
                EventBus.Dispatch(new SoundRequested(Sound.ButtonSmall));
            }
        }

        public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable changedProps)
        {
            if (changedProps.IsGamePhase(GamePhase.End))
            {
                Reset();
            }
        }

        public override void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps)
        {
            if (PhotonNetwork.IsMasterClient)
            {
                // Checking for a monster presence.
                if (changedProps.IsMonster() && state == SabotageState.Unavailable)
                {
                    StartChargingMaster();
                    return;
                }
                
                // Checking for the last human being killed.
                if (changedProps.IsDead() && targetPlayer.IsHuman() && changedProps.TryGetAttacker(out var character) && character.IsMonster())
                {
                    // Any human killed by a monster attacker sets a charging or ready sabotage
                    // back to a full charge; Unavailable and Active are left alone.
                    if (state is SabotageState.Charging or SabotageState.Ready)
                    {
                        RestartChargingMaster();
                    }
                }
            }
        }

        private void StartChargingMaster()
        {
            photonView.RPC(nameof(StartChargingRPC), RpcTarget.All);
        }

        [PunRPC]
        private void StartChargingRPC()
        {
            logger.Trace();
            
            TimerManager.StartTimer("SabotageCharging", Configuration.sabotageChargingDuration);
        }

        private void RestartChargingMaster()
        {
            photonView.RPC(nameof(RestartChargingRPC), RpcTarget.All);
        }
    
        [PunRPC]
        private void RestartChargingRPC()
        {
            logger.Log();
            
            TimerManager.RestartTimer("SabotageCharging", Configuration.sabotageChargingDuration);
        }

        private void OnChargingProgress(int timer)
        {
            logger.Trace(timer);
            
            chargingTimer = timer;
            // The state follows the tick: any count above 0 is Charging, and 0 makes it Ready.
            state = timer > 0 ? SabotageState.Charging : SabotageState.Ready;
        }

        [PunRPC]
        public void ActivateMasterRPC()
        {
            logger.Log();

            // The sender saw Ready locally, but only the master's own state decides whether
            // activation goes out to everyone.
            if (state == SabotageState.Ready)
            {
                photonView.RPC(nameof(ActivateRPC), RpcTarget.All);
            }
        }
        
        [PunRPC]
        private void ActivateRPC()
        {
            logger.Log();

            // Resets the charge so ChargingProgress reads 0 until charging restarts after
            // deactivation.
            chargingTimer = (int)Configuration.sabotageChargingDuration;
            
            TimerManager.StartTimer("SabotageActive", Configuration.sabotageActiveDuration);
            state = SabotageState.Active;

            // Every point becomes Disabled, the state in which players can interact with it.
            foreach (var point in points)
            {
                point.SetState(SabotageDeactivationPointState.Disabled);
            }
            
            EventBus.Dispatch(new SabotageActivated(TaskManager.SabotageTask.mTerm, TaskManager.SabotageTaskColor));
            
            MessageManager.ShowSpecialMessage(PhotonNetwork.LocalPlayer.IsMonster()
                ? SpecialMessageType.SabotageStartMonster
                : SpecialMessageType.SabotageStartHuman);
            
            sabotageActiveSound.PlayAudioClip(audioManager.gameObject, true);
            
            PlayFabGameEventHandler.OnPlayerSabotageActivate();
        }

        /// <summary>
        /// Runs on each tick of the active timer; sabotageTimer keeps the last value.
        /// </summary>
        private void OnSabotageProgress(int timer)
        {
            logger.Trace(timer);
            
            sabotageTimer = timer;
            
            // Triggers on 0
            if (timer == 0 && state == SabotageState.Active)
            {
                PlayFabGameEventHandler.OnPlayerSabotageComplete();
                var activePlayers = PhotonNetworkExtension.ActivePlayers;
                
                // A gate escape, then a hatch escape, takes priority over completion as the finish reason.
                if (activePlayers.Any(player => player.IsGateEscaped()))
                {
                    PhotonNetwork.CurrentRoom.FinishGame(FinishReason.HumansGateEscaped);
                    return;
                }
                if (activePlayers.Any(player => player.IsHatchEscaped()))
                {
                    PhotonNetwork.CurrentRoom.FinishGame(FinishReason.HumansHatchEscaped);
                    return;
                }

                PhotonNetwork.CurrentRoom.FinishGame(FinishReason.SabotageCompleted);
            }
        }

        private void Deactivate()
        {
            logger.Log();
            
            foreach (var point in points)
            {
                point.SetState(SabotageDeactivationPointState.Enabled);
            }

            // A new activation starts its count from zero.
            pendingPointCount = 0;
            
            TimerManager.StopTimer("SabotageActive");
            // Charging starts over at once, so the next activation needs a full charge.
            TimerManager.StartTimer("SabotageCharging", Configuration.sabotageChargingDuration);
            
            EventBus.Dispatch(new SabotageDeactivated());
            MessageManager.ShowSpecialMessage(SpecialMessageType.SabotageEnd);
            sabotageActiveSound.Stop(audioManager.gameObject);
        }

        public void OnPointEnabling(SpawnedCharacter character)
        {
            logger.Log();
            
            // Interactions outside an active sabotage are ignored. With a required count of 2, the
            // first interaction makes all points Pending and the second calls Deactivate.
            if (state == SabotageState.Active)
            {
                PlayFabGameEventHandler.OnPlayerSabotagePointEnable(character);
                pendingPointCount ++;
                if (pendingPointCount >= requiredPointCount)
                {
                    Deactivate();
                    return;
                }

                // Below the required count, every point shows Pending. SetState without the
                // interaction flag leaves a point interactable if it already was.
                foreach (var point in points)
                {
                    point.SetState(SabotageDeactivationPointState.Pending);
                }
            }
        }

        /// <summary>
        /// Pushes one point's countdown to every point, so all labels show the same number.
        /// </summary>
        public void OnPointPendingProgress(int timer)
        {
            foreach (var point in points)
            {
                point.SetPendingProgress(timer);
            }
        }
        
        /// <summary>
        /// Called when a point's countdown ends. When no pending points remain, for example 1
        /// dropping to 0, all points return to Disabled and players must start again.
        /// </summary>
        public void OnPointDisabled()
        {
            logger.Log();
            
            if (state == SabotageState.Active)
            {
                PlayFabGameEventHandler.OnPlayerSabotagePointDisable();
                pendingPointCount --;
                if (pendingPointCount == 0)
                {
                    foreach (var point in points)
                    {
                        point.SetState(SabotageDeactivationPointState.Disabled);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns everything to Unavailable; it runs at Start and when the room enters the End
        /// phase.
        /// </summary>
        public void Reset()
        {
            TimerManager.StopTimer("SabotageActive");
            TimerManager.StopTimer("SabotageCharging");
            
            sabotageActiveSound.Stop(audioManager.gameObject);
            
            foreach (var point in points)
            {
                point.SetState(SabotageDeactivationPointState.Enabled);
            }
            
            pendingPointCount = 0;
            
            state = SabotageState.Unavailable;
        }

        protected override void OnDestroy()
        {
            // base.OnDestroy runs first, then the timer subscriptions made in Start are dropped.
            base.OnDestroy();
            
            subscriptions.UnsubscribeAll();
        }
    }
}
