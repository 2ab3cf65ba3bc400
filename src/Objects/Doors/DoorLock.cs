/*
 * Runs a networked lock on a door switch. The master client handles each interaction and
 * broadcasts a lock or unlock RPC to every client, so all clients apply the same state change.
 * Locking disables the switch trigger and turns on nav mesh carving. Unless manual unlocking is
 * enabled, locking also starts a countdown on the shared TimerManager; its ticks update the panel
 * text, and a tick of zero unlocks the door again. Start builds the timer ID and subscribes before
 * calling Reset, so Reset and the RPCs depend on Start having run first.
 */
using CodeStage.AntiCheat.ObscuredTypes;

using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Timer;

using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Audio;
using Opsive.UltimateCharacterController.Traits;

using Photon.Pun;
using Photon.Realtime;

using UnityEngine;
using UnityEngine.AI;

using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Objects.Doors
{
	[RequireComponent(typeof(PhotonView))]
	public class DoorLock : MonoBehaviourPunCallbacks, IInteractableTarget, IResettable
	{
		[SerializeField] private SwitchTrigger trigger;
		[SerializeField] private DoorLockPanel[] panels;
		[SerializeField] private bool isManualUnlockingEnabled;
		[SerializeField] private int lockDuration = 7;
		[SerializeField] private AudioClipSet lockSound;
		[SerializeField] private AudioClipSet unlockSound;
		[SerializeField] private NavMeshObstacle navMeshObstacle;

		private static TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;

		private readonly Logger logger = Logger.Create<DoorLock>(LogLevel.Info);
		private readonly Subscriptions subscriptions = new Subscriptions();

		/// <summary>
		/// Built from this view's ID in Start. The OnTick subscription, StartTimer and StopTimer
		/// all use it, so they address the same countdown.
		/// </summary>
		private string timerId;
		private ObscuredInt obscuredLockDuration;

		private void Start()
		{
			timerId = Timers.DoorLock(photonView.ViewID);
			obscuredLockDuration = lockDuration;

			// Subscribing before Reset means the tick handler is already in place when any later
			// lock starts the timer.
			subscriptions.Add(TimerManager.OnTick(timerId, OnLockProgress));
			Reset();
		}

		bool IInteractableTarget.CanInteract(GameObject character)
		{
			// The door can be used while it is open (to lock it) or, when manual unlocking is on,
			// while it is locked (to unlock it).
			return enabled && (trigger.enabled || isManualUnlockingEnabled);
		}

		void IInteractableTarget.Interact(GameObject character)
		{
			logger.Trace("Interact", PhotonNetwork.IsMasterClient);

			// Non-master clients do nothing here; they get the result through the RPC the master
			// broadcasts.
			if (!PhotonNetwork.IsMasterClient) return;

			// An enabled trigger means the door is currently unlocked, so this interaction locks
			// it. If the door is locked and manual unlocking is off, the interaction has no
			// effect.
			if (trigger.enabled) {
				// The owner of the interacting character's view travels with the RPC so every
				// client can report who locked the door.
				var player = character.GetCachedComponent<PhotonView>().Owner;
				LockMaster(player);
			}
			else if (isManualUnlockingEnabled) {
				UnlockMaster();
			}
		}

		private void LockMaster(Player player)
		{
			logger.Trace("LockMaster", player);
			photonView.RPC(nameof(LockRPC), RpcTarget.All, player);
		}

		[PunRPC]
		private void LockRPC(Player player)
		{
			logger.Trace("LockRPC", player);

			SetState(false);

			// Doors with manual unlocking stay locked until someone interacts again: no countdown
			// starts and no lock event is reported.
			if (isManualUnlockingEnabled) return;
			// Clears the panel text before the first tick arrives.
			SetTimer(0);
			TimerManager.StartTimer(timerId, obscuredLockDuration);
			PlayFabGameEventHandler.OnPlayerDoorLock(player);
		}

		private void UnlockMaster()
		{
			logger.Trace("UnlockMaster");
			photonView.RPC(nameof(UnlockRPC), RpcTarget.All);
		}

		[PunRPC]
		private void UnlockRPC()
		{
			logger.Trace("UnlockRPC");

			SetState(true);
		}

		private void OnLockProgress(int timer)
		{
			logger.Trace("OnLockProgress", timer);
			SetTimer(timer);

			// Only the zero tick unlocks. Earlier ticks only refresh the panel numbers.
			if (timer == 0)
				SetState(true);
		}

		private void SetState(bool opened)
		{
			// Sound, carving and the log entry change only on a real transition, so repeated calls
			// such as Reset on an open door are silent. The panels are still refreshed every time.
			if (trigger.enabled != opened) {
				trigger.enabled = opened;
				PlayStateSound(opened);
				// Carving is on while the door is locked, so navigation agents path around the
				// closed door.
				navMeshObstacle.carving = !opened;
				logger.Log(name, opened ? "unlocked" : "locked");
			}

			foreach (var panel in panels) {
				panel.SetTimerMaterial(opened);
			}
		}

		private void SetTimer(int timer)
		{
			logger.Trace("SetTimer", timer);

			foreach (var panel in panels) {
				panel.SetTimerText(timer);
			}
		}

		private void PlayStateSound(bool opened)
		{
			var sound = opened ? unlockSound : lockSound;
			sound.PlayAudioClip(gameObject);
		}

		public void Reset()
		{
			// Stops any running countdown first, so a stale tick cannot unlock the door after the
			// reset.
			TimerManager.StopTimer(timerId);
			SetState(true);
			SetTimer(0);
		}
	}
}
