/*
 * Runs a networked airlock cycle through the Base, Disinfection and Space states.
 * UpdateGatewayState is an RPC that every client runs: it records the previous and current states,
 * stops both timers, sets the doors and the monitor materials, and starts the door timer for Base
 * or Space, or the fog timer and the steam for Disinfection. Ticks from the shared TimerManager
 * refresh the countdown texts. When a timer reaches zero, the master client sends the next state
 * to everyone: door expiry leads to Disinfection, and fog expiry leads to the side opposite the
 * one the cycle came from.
 */
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;
using System.Collections;
using UnityEngine;
using Switch = ElteVan.Mimicry.Objects.Doors.Switch;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Objects.SpaceGateway
{
    [RequireComponent(typeof(PhotonView))]
    public class SpaceGatewayController : MonoBehaviourPunCallbacks
    {
        [SerializeField] private SpaceGatewayZone gatewayZone;
        [SerializeField] private GatewaySteam steamEffect;
        [SerializeField] private Switch[] doorsBase;
        [SerializeField] private Switch[] doorsSpace;
        [SerializeField] private MaterialSetter monitorBase;
        [SerializeField] private MaterialSetter monitorSpace;
        [SerializeField] private TMPro.TMP_Text timerBase;
        [SerializeField] private TMPro.TMP_Text timerSpace;
        [SerializeField] private TMPro.TMP_Text timerGateway;
        [SerializeField] private Material screenGreen;
        [SerializeField] private Material screenRed;
        [SerializeField] private AudioSource[] monitorsSources;
        /// <summary>
        /// doorOpenDelay and disinfectionDelay are timer lengths for the door and fog phases; the
        /// countdown texts add them together.
        /// </summary>
        [SerializeField] private int doorOpenDelay;
        [SerializeField] private int disinfectionDelay;

        private static readonly Logger logger = Logger.Create<SpaceGatewayController>(LogLevel.Trace);

        private SpaceGatewayState currentState;
        /// <summary>
        /// Decides where Disinfection leads and whether the steam phase puts suits on or takes them
        /// off.
        /// </summary>
        private SpaceGatewayState previousState;
        private string doorTimerId;
        private string fogTimerId;
        private readonly Subscriptions subscriptions = new();

        private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;

        public override void OnEnable()
        {
            base.OnEnable();
            // The ids are built from the view id, so each gateway instance has its own pair of
            // timers.
            doorTimerId = Timers.SpaceGatewayDoor(photonView.ViewID);
            fogTimerId = Timers.SpaceGatewayFog(photonView.ViewID);

            subscriptions
                .Add(TimerManager.OnTick(doorTimerId, OnDoorProgress))
                .Add(TimerManager.OnTick(fogTimerId, OnFogProgress));
        }

        private void Start()
        {
            // Runs locally on each client, without an RPC. Trace: Base (previous Disinfection),
            // then door expiry leads to Disinfection (previous Base), then fog expiry leads to
            // Space, and the next door expiry leads to Disinfection and back to Base.
            UpdateGatewayState(SpaceGatewayState.Disinfection, SpaceGatewayState.Base);
            logger.Trace(nameof(Start), nameof(UpdateGatewayState));
        }

        private void OnDoorProgress(int timer)
        {
            SetTimers(timer);
            if (timer == 0)
            {
                if (PhotonNetwork.IsMasterClient)
                {
                    // Only the master sends the transition, so it happens once for all clients;
                    // every client still updates its own countdown texts above.
                    photonView.RPC(nameof(UpdateGatewayState), RpcTarget.All, currentState, SpaceGatewayState.Disinfection);
                }
            }
        }

        private void OnFogProgress(int timer)
        {
            SetTimers(timer);
            if (timer == 0)
            {
                // Example: coming from Base, the fog ends with a move to Space; coming from Space,
                // it ends with a move back to Base.
                SpaceGatewayState state = previousState == SpaceGatewayState.Base ? SpaceGatewayState.Space : SpaceGatewayState.Base;
                if (PhotonNetwork.IsMasterClient)
                {
                    photonView.RPC(nameof(UpdateGatewayState), RpcTarget.All, currentState, state);
                }
            }
        }

        [PunRPC]
        private void UpdateGatewayState(SpaceGatewayState curState, SpaceGatewayState nextState)
        {
            previousState = curState;
            currentState = nextState;

            // Both timers are stopped before a new one starts, so a timer left over from the old
            // state cannot reach zero and trigger a second transition.
            TimerManager.StopTimer(doorTimerId);
            TimerManager.StopTimer(fogTimerId);

            switch (nextState)
            {
                case SpaceGatewayState.Base:
                    OpenDoors(doorsBase);
                    CloseDoors(doorsSpace);
                    monitorBase.SetMaterial(screenGreen);
                    monitorSpace.SetMaterial(screenRed);
                    TimerManager.StartTimer(doorTimerId, doorOpenDelay);
                    gatewayZone.UpdateSuit(false);
                    break;
                case SpaceGatewayState.Disinfection:
                    CloseDoors(doorsBase);
                    CloseDoors(doorsSpace);
                    monitorBase.SetMaterial(screenRed);
                    monitorSpace.SetMaterial(screenRed);
                    // Leaving Base passes true, so characters in the zone are suited; leaving
                    // Space passes false, so their suits come off.
                    StartCoroutine(StartDisinfectionEffect(previousState == SpaceGatewayState.Base));
                    TimerManager.StartTimer(fogTimerId, disinfectionDelay);
                    break;
                case SpaceGatewayState.Space:
                    CloseDoors(doorsBase);
                    OpenDoors(doorsSpace);
                    monitorBase.SetMaterial(screenRed);
                    monitorSpace.SetMaterial(screenGreen);
                    TimerManager.StartTimer(doorTimerId, doorOpenDelay);
                    gatewayZone.UpdateSuit(true);
                    break;
            }
        }

        private void OpenDoors(Switch[] doors)
        {
            foreach (Switch door in doors)
            {
                door.Open();
            }
        }

        private void CloseDoors(Switch[] doors)
        {
            foreach (Switch door in doors)
            {
                door.Close();
            }
        }

        private IEnumerator StartDisinfectionEffect(bool wearSuit)
        {
            steamEffect.StartSystems();
            // Waits in real time, unaffected by Time.timeScale. Example: with disinfectionDelay 5,
            // the suit change and the steam stop happen 4 s after the phase begins.
            yield return new WaitForSecondsRealtime(disinfectionDelay - 1);
            gatewayZone.UpdateSuit(wearSuit);
            steamEffect.StopSystems();
        }

        /// <summary>
        /// Shows each panel the time until its own door next opens. Example: with doorOpenDelay 10
        /// and disinfectionDelay 5, a Base tick of 3 shows 3 at base and gateway and 8 in space.
        /// During Disinfection after Base, a tick of 2 shows 2 in space and 17 at base, because
        /// Space must stay open for 10 and disinfect for 5 before Base reopens.
        /// </summary>
        private void SetTimers(int time)
        {
            switch (currentState)
            {
                case SpaceGatewayState.Base:
                    timerBase.text = time.ToString();
                    timerGateway.text = time.ToString();
                    timerSpace.text = (disinfectionDelay + time).ToString();
                    break;
                case SpaceGatewayState.Disinfection:
                    timerGateway.text = time.ToString();
                    if (previousState == SpaceGatewayState.Base)
                    {
                        timerBase.text = (doorOpenDelay + disinfectionDelay + time).ToString();
                        timerSpace.text = time.ToString();
                    }
                    else
                    {
                        timerSpace.text = (doorOpenDelay + disinfectionDelay + time).ToString();
                        timerBase.text = time.ToString();
                    }
                    break;
                case SpaceGatewayState.Space:
                    timerBase.text = (disinfectionDelay + time).ToString();
                    timerGateway.text = time.ToString();
                    timerSpace.text = time.ToString();
                    break;
            }

            // Every tick plays all monitor sources once.
            monitorsSources.ForEach(x => x.Play());
        }

        public override void OnDisable()
        {
            base.OnDisable();
            // Releases the tick subscriptions made in OnEnable, so re-enabling the component does
            // not register them twice.
            subscriptions.UnsubscribeAll();
        }
    }
}
