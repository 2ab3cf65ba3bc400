/*
 * Runs every interaction through the Photon master client, so only one character at a time can use
 * an object. Any client calls Interact, which sends the character's PhotonView ID to the master.
 * The master drops the request if the object is busy, and otherwise broadcasts InteractRPC so
 * every client records the busy state and the player and master IDs. The targets then run only on
 * the client that owns the character, or on the master for bots. FinishInteraction broadcasts
 * FinishInteractionLocal, which clears that shared state and dispatches the action. Death or
 * leaving the room cancels locally.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects.Interactive.Events;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Opsive.Shared.Events;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Traits;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Objects.Interactive
{
    [RequireComponent(typeof(PhotonView))]
    public class MasterInteractable : Interactable, IResettable
    {
        /// <summary>
        /// Seconds a non-master client stays locked after asking; it blocks repeat requests until
        /// the master's broadcast arrives or the lock runs out.
        /// </summary>
        private float delayBusyLocal = 3f;
        private bool isBusyLocal;
        /// <summary>
        /// Kept so FinishInteractionLocal can cancel the pending unlock once the interaction really
        /// ends.
        /// </summary>
        private ScheduledEventBase busyLocalEvent;
        private SpawnedCharacter localCharacter;
        protected readonly Logger Logger = Logger.Create<MasterInteractable>(false);

        protected bool IsBusy;
        protected string CurrentPlayerId;
        protected string CurrentMasterId;
        protected PhotonView PhotonView;

        /// <summary>
        /// Keeps the cached character and looks it up again from SpawnManager once it is missing or
        /// its GameObject has been destroyed.
        /// </summary>
        protected SpawnedCharacter LocalCharacter =>
            localCharacter != null && localCharacter.GameObject != null
                ? localCharacter
                : localCharacter = SpawnManager.Instance.GetLocalCharacter();

        protected virtual void Start()
        {
            PhotonView = gameObject.GetCachedComponent<PhotonView>();
        }

        protected virtual void OnEnable()
        {
            EventHandler.RegisterEvent<Player, GameObject>("OnPlayerLeftRoom", OnPlayerLeftRoom);
            EventBus.Subscribe<CharacterDead>(OnPlayerDead);
            // Re-enabling clears both busy flags, so a disabled object never stays locked.
            isBusyLocal = IsBusy = false;
        }

        protected virtual void OnDisable()
        {
            EventHandler.UnregisterEvent<Player, GameObject>("OnPlayerLeftRoom", OnPlayerLeftRoom);
            EventBus.Unsubscribe<CharacterDead>(OnPlayerDead);
        }

        private void OnPlayerDead(CharacterDead args)
        {
            CancelInteraction(args.character.Id);
        }

        private void OnPlayerLeftRoom(Player player, GameObject character)
        {
            CancelInteraction(player.UserId);
        }

        /// <summary>
        /// Does nothing unless busy. It cancels when the departing or dead ID is the current
        /// player's. When the ID is the recorded master's, it cancels only if the current player's
        /// character is a bot, because bot targets run on the master.
        /// </summary>
        private void CancelInteraction(string characterId)
        {
            if (!IsBusy) return;

            if (characterId == CurrentPlayerId)
            {
                FinishInteractionLocal(InteractableAction.Cancel);
            }
            else if (characterId == CurrentMasterId)
            {
                var master = SpawnManager.Instance.GetCharacter(CurrentPlayerId);
                if (master is { IsBot: true })
                {
                    FinishInteractionLocal(InteractableAction.Cancel);
                }
            }
        }

        public override bool CanInteract(GameObject character) => !isBusyLocal && !IsBusy && base.CanInteract(character);

        public override void Interact(GameObject character)
        {
            Logger.Log(nameof(Interact));

            if (!PhotonNetwork.IsMasterClient)
            {
                isBusyLocal = true;
                // The lambda clears only the local flag; IsBusy is still set by InteractRPC.
                busyLocalEvent = Scheduler.Schedule(delayBusyLocal, () => { isBusyLocal = false; });
            }

            var viewTarget = character.GetCachedComponent<PhotonView>();
            PhotonView.RPC(nameof(InteractMasterRPC), RpcTarget.MasterClient, viewTarget.ViewID);
        }

        [PunRPC]
        protected void InteractMasterRPC(int viewId)
        {
            Logger.Log(nameof(InteractMasterRPC));
            // Only the master checks IsBusy here, so a second request that arrives while an
            // interaction runs is dropped.
            if (IsBusy) return;

            PhotonView.RPC(nameof(InteractRPC), RpcTarget.All, viewId);
        }

        [PunRPC]
        protected void InteractRPC(int viewId)
        {
            Logger.Log(nameof(InteractRPC));

            IsBusy = true;
            var character = SpawnManager.Instance.GetCharacter(viewId);
            // An unknown view ID leaves CurrentPlayerId null, but IsBusy is still set on every
            // client.
            CurrentPlayerId = character?.Id;
            CurrentMasterId = PhotonNetwork.MasterClient.UserId;
            EventBus.Dispatch(new InteractableActionPerformed(this, InteractableAction.Use));

            // && binds tighter than ||, so this reads: the local player, or (this is the master
            // and the character is a bot).
            if (character != null && (character.IsLocalPlayer || PhotonNetwork.IsMasterClient && character.IsBot))
            {
                foreach (var target in m_Targets)
                {
                    (target as IInteractableTarget)?.Interact(character.GameObject);
                }
            }
        }

        public void FinishInteraction(InteractableAction action = InteractableAction.Complete)
        {
            // Only clients that have received InteractRPC can finish, and the RPC reaches every
            // client, this one included.
            if (!IsBusy) return;
            Logger.Log(nameof(FinishInteraction), action);
            
            // FinishInteractionLocal is also a PunRPC, so this call runs it on every client.
            PhotonView.RPC(nameof(FinishInteractionLocal), RpcTarget.All, action);
        }

        [PunRPC]
        protected void FinishInteractionLocal(InteractableAction action)
        {
            Logger.Log(nameof(FinishInteractionLocal), action);
            
            if (this.busyLocalEvent != null)
            {
                Scheduler.Cancel(this.busyLocalEvent);
            }

            // Clears every flag and ID even when no interaction was running, then reports the
            // action to listeners such as ActionSubtaskLocation.
            isBusyLocal = false;
            IsBusy = false;
            CurrentPlayerId = null;
            CurrentMasterId = null;
            EventBus.Dispatch(new InteractableActionPerformed(this, action));
        }

        public virtual void Reset()
        {
            // Runs only on this client and sends no RPC, then stops any coroutines that subclasses
            // started on this object.
            FinishInteractionLocal(InteractableAction.Reset);
            StopAllCoroutines();
        }
    }
}
