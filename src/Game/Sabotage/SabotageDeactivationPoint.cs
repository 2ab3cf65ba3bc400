/*
 * A networked switch that the sabotage system moves between Enabled, Pending and Disabled, each
 * with its own lamp material, handle position and timer-text visibility. Interacting makes the
 * point Pending and reports it to SabotageManager. If the point is still Pending afterwards, the
 * master client RPCs all clients to start a countdown keyed by this PhotonView's ID. Ticks go to
 * the manager, and at zero the master RPCs all clients to switch this point to Disabled and notify
 * the manager.
 */
using System;
using ElteVan.Mimicry.Game.Objects;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Security;
using ElteVan.Mimicry.Utility.Timer;
using Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Traits;
using Opsive.UltimateCharacterController.Traits;
using Photon.Pun;
using TMPro;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Game.Sabotage
{
    [RequireComponent(typeof(PunInteractableMonitor))]
    public class SabotageDeactivationPoint : Interactable, IInteractableTarget
    {
        public SabotageDeactivationPointState State => state;
        
        [SerializeField] private MaterialSetter lampSetter;
        
        [SerializeField] private Material enabledMaterial;
        
        [SerializeField] private Material pendingMaterial;
        
        [SerializeField] private Material disabledMaterial;

        [SerializeField] private TMP_Text timerText;

        [SerializeField] private Switch handle;

        private readonly Logger logger = Logger.Create<SabotageDeactivationPoint>(LogLevel.Info);
        
        private readonly Subscriptions subscriptions = new Subscriptions();

        private PhotonView photonView;

        private string timerId;
        
        /// <summary>
        /// Read by CanInteract and changed only in SetState. It is true in Disabled, false in
        /// Enabled, and carried over in Pending.
        /// </summary>
        private bool isInteractable;
        
        private SabotageDeactivationPointState state;

        private SabotageManager SabotageManager => SabotageManager.Instance;
        
        private TimerManager TimerManager => TimerManager.Instance;

        private void OnEnable()
        {
            photonView = GetComponent<PhotonView>();
            // The timer id is built from the view ID so each point has its own countdown, and it
            // must exist before the tick subscription.
            timerId = Timers.SabotagePointPending(photonView.ViewID);
            
            subscriptions.Add(TimerManager.OnTick(timerId, OnPendingProgress));
        }

        bool IInteractableTarget.CanInteract(GameObject character)
        {
            return isInteractable;
        }

        void IInteractableTarget.Interact(GameObject character)
        {
            // The local state changes first and marks this point as the one used, before the
            // manager may override it by setting every point to Pending or Enabled.
            SetState(SabotageDeactivationPointState.Pending, true);
            
            var characterComponent = SpawnManager.Instance.GetCharacter(character);
            SabotageManager.OnPointEnabling(characterComponent);

            // This is checked after OnPointEnabling because that call can end the sabotage and put
            // this point back to Enabled. With two required points, the second interaction resets
            // all points and no countdown starts.
            if (PhotonNetwork.IsMasterClient && state == SabotageDeactivationPointState.Pending)
            {
                StartPendingMaster();
            }
        }

        private void StartPendingMaster()
        {
            logger.Trace();
            photonView.RPC(nameof(StartPendingRPC), RpcTarget.All);
        }

        [PunRPC]
        private void StartPendingRPC()
        {
            logger.Trace();
            TimerManager.StartTimer(timerId, Configuration.sabotagePointPendingDuration);
            
            logger.Log("Sabotage pending", name, "is started");
        }

        private void OnPendingProgress(int timer)
        {
            logger.Trace(timer);
            
            // Each tick goes to the manager, which writes the count onto every point's timer text.
            SabotageManager.OnPointPendingProgress(timer);
            
            // Triggers on 0
            if (timer == 0 && PhotonNetwork.IsMasterClient && state == SabotageDeactivationPointState.Pending)
            {
                // Only the master finishes, and only while this point is still Pending, so the RPC
                // is sent once and not for a point that was reset meanwhile.
                FinishPendingMaster();
            }
        }

        private void FinishPendingMaster()
        {
            logger.Trace();
            photonView.RPC(nameof(FinishPendingRPC), RpcTarget.All);
        }

        [PunRPC]
        private void FinishPendingRPC()
        {
            logger.Trace();
            SetState(SabotageDeactivationPointState.Disabled);
            SabotageManager.OnPointDisabled();
        }

        public void SetState(SabotageDeactivationPointState value, bool isInteraction = false)
        {
            logger.Log(nameof(SetState), name, value, isInteraction);
            DirectCallDetector.Check();

            state = value;
            
            switch (value)
            {
                case SabotageDeactivationPointState.Enabled:
                    isInteractable = false;
                    
                    TimerManager.StopTimer(timerId);
                    lampSetter.SetMaterial(enabledMaterial);
                    if (handle)
                    {
                        handle.Close();
                    }
                    
                    if (timerText)
                    {
                        timerText.enabled = false;
                    }
                    break;
                
                case SabotageDeactivationPointState.Pending:
                    // A point stays interactable only if it already was and this call is not the
                    // interaction itself. Disabled points that the manager switches to Pending
                    // keep accepting input, while the point just used does not.
                    isInteractable = !isInteraction && isInteractable;
                    
                    lampSetter.SetMaterial(pendingMaterial);
                    // Only the point that was used closes its handle; points the manager turns
                    // Pending keep their handle as it was.
                    if (isInteraction && handle)
                    {
                        handle.Close();
                    }
                    
                    if (timerText)
                    {
                        timerText.enabled = true;
                    }
                    break;
                
                case SabotageDeactivationPointState.Disabled:
                    isInteractable = true;
                    
                    lampSetter.SetMaterial(disabledMaterial);
                    if (handle)
                    {
                        handle.Open();
                    }
                    
                    if (timerText)
                    {
                        timerText.enabled = false;
                    }
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        /// <summary>
        /// The manager calls this for every point on each pending tick; the count is shown as plain
        /// text when a label is assigned.
        /// </summary>
        public void SetPendingProgress(int value)
        {
            if (timerText)
            {
                timerText.text = value.ToString();
            }
        }

        private void OnDisable()
        {
            // Drops the timer subscription made in OnEnable, so re-enabling does not add a second
            // handler.
            subscriptions.UnsubscribeAll();
        }
    }
}
