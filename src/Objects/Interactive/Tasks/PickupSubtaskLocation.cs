/*
 * A pickup point where a character takes a task's item, moving the matching task from PickupItem
 * to ApplyItem on every client. CanInteract needs a task in PickupItem, no task item already held
 * and a character not in monster form. Interact cancels for a monster or for a local player who is
 * reloading, and otherwise sends TaskUpdateRPC to all clients. Each client updates the task and
 * progress, only one client adds the item, and every client then deactivates the point.
 * Re-enabling it turns a task left in ApplyItem back into PickupItem.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects.Floor;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.UI.Markers;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities.Items;
using Opsive.UltimateCharacterController.Objects;
using Opsive.UltimateCharacterController.Traits;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    public class PickupSubtaskLocation : MasterInteractable, IInteractableTarget
    {
        [SerializeField]
        TaskInfo taskInfo;

        TaskManager TaskManager => SceneSingleton<TaskManager>.Instance;

        public TaskInfo TaskInfo => taskInfo;

        protected override void OnEnable()
        {
            base.OnEnable();
            // A task already in ApplyItem when the point is re-enabled goes back to PickupItem,
            // with progress reported against the local character, so the item can be picked up
            // again.
            if (TryGetTask(out var task, GameTaskState.ApplyItem))
            {
                task.state = GameTaskState.PickupItem;
                SceneSingleton<Game.Phases.ProgressManager>.Instance.OnTaskUpdate(LocalCharacter, task);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Marker removal is skipped when no FloorManager instance exists.
            if (SceneSingleton<FloorManager>.HasInstance)
            {
                // Passing true lets the search find the marker even when it is inactive.
                var marker = gameObject.GetComponentInChildren<Marker>(true);
                SceneSingleton<FloorManager>.Instance.RemoveMarker(marker);
            }
        }

        bool IInteractableTarget.CanInteract(GameObject character)
        {
            var spawnedCharacter = SceneSingleton<SpawnManager>.Instance.GetCharacter(character);
            return TryGetTask(out _) && spawnedCharacter.ItemController.HasAnyTaskItem() == false &&
                   spawnedCharacter.IsMonsterForm() == false;
        }

        void IInteractableTarget.Interact(GameObject character)
        {
            var spawnedCharacter = SceneSingleton<SpawnManager>.Instance.GetCharacter(character);
            // Monster form is checked again here, in case it changed after CanInteract. Reload is
            // read only from LocalCharacter, so it can only cancel the local player's pickup.
            if (spawnedCharacter.IsMonsterForm() ||
                (spawnedCharacter.IsLocalPlayer && LocalCharacter.CharacterLocomotion.GetAbility<Reload>().IsActive))
            {
                FinishInteraction(InteractableAction.Cancel);
            }
            else
            {
                PhotonView.RPC(nameof(TaskUpdateRPC), RpcTarget.All, spawnedCharacter.Id);
                FinishInteraction(InteractableAction.Complete);
            }
        }

        [PunRPC]
        protected void TaskUpdateRPC(string playerId)
        {
            // The lookup uses the default PickupItem state. Once one RPC has moved the task to
            // ApplyItem, a second RPC finds nothing, so no second item is given.
            if (TryGetTask(out var task))
            {
                var spawnedCharacter = SceneSingleton<SpawnManager>.Instance.GetCharacter(playerId);
                task.state = GameTaskState.ApplyItem;
                SceneSingleton<Game.Phases.ProgressManager>.Instance.OnTaskUpdate(spawnedCharacter, task);
                // Only the local player's own client adds a player's item and shows the take
                // message; for bots, only the master client adds it.
                if (spawnedCharacter.IsLocalPlayer)
                {
                    LocalCharacter.ItemController.AddItem(taskInfo.itemUsed);
                    SceneSingleton<MessageManager>.Instance.ShowCommonMessage(taskInfo.takeMessage.mTerm);
                }
                else if (PhotonNetwork.IsMasterClient && spawnedCharacter.IsBot)
                {
                    spawnedCharacter.ItemController.AddItem(taskInfo.itemUsed);
                }
                // Deactivating the point on every client runs OnDisable, which removes its marker.
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Matches by task name and the given state; OnEnable passes ApplyItem, and every other
        /// caller uses PickupItem.
        /// </summary>
        bool TryGetTask(out GameTask result, GameTaskState state = GameTaskState.PickupItem)
        {
            return TaskManager.Tasks.TryGetFirst(x => x.name == taskInfo.name &&
                                                      x.state == state, out result);
        }

        /// <summary>
        /// Hiding the point also runs OnDisable, which removes its marker.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            gameObject.SetActive(false);
        }
    }
}
