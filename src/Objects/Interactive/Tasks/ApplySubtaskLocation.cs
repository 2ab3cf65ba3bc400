/*
 * Lets a character carrying a task's item place it here, moving the matching task from ApplyItem
 * to DoFirstAction on every client. CanInteract requires IsActive, the item in the character's
 * inventory and a task of that name still in ApplyItem. Interact then sends TaskUpdateRPC to all
 * clients through the PhotonView, and each client rechecks the task and item locally before
 * changing state. Removing the item and showing the applied item and markers happen in a
 * coroutine. Start and Reset both hide the applied item and markers, and Reset also clears
 * IsActive.
 */
using System.Collections;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.UI.Markers;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Inventory;
using Opsive.UltimateCharacterController.Objects;
using Opsive.UltimateCharacterController.Traits;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    public class ApplySubtaskLocation : MasterInteractable, IInteractableTarget
    {
        /// <summary>
        /// Supplies the task name matched against TaskManager.Tasks and the itemUsed that must be
        /// held and is then removed.
        /// </summary>
        [SerializeField]
        TaskInfo taskInfo;

        [SerializeField]
        GameObject appliedItem;

        [SerializeField]
        Marker[] taskMarkers;

        TaskManager TaskManager => SceneSingleton<TaskManager>.Instance;

        public TaskInfo TaskInfo => taskInfo;

        /// <summary>
        /// Set from outside; while false, CanInteract refuses every character.
        /// </summary>
        public bool IsActive { get; set; }

        protected override void Start()
        {
            base.Start();
            SetActiveAppliedItem(false);
        }

        bool IInteractableTarget.CanInteract(GameObject character)
        {
            var spawnedCharacter = SceneSingleton<SpawnManager>.Instance.GetCharacter(character);
            return IsActive &&
                   spawnedCharacter.ItemController.HasItem(taskInfo.itemUsed) &&
                   TryGetTask(out var task);
        }

        void IInteractableTarget.Interact(GameObject character)
        {
            var spawnedCharacter = SceneSingleton<SpawnManager>.Instance.GetCharacter(character);
            PhotonView.RPC(nameof(TaskUpdateRPC), RpcTarget.All, spawnedCharacter.Id);
            FinishInteraction(InteractableAction.Complete);
        }

        /// <summary>
        /// Each client reruns both checks, so a client whose task has left ApplyItem, or whose copy
        /// of the character lacks the item, changes nothing.
        /// </summary>
        [PunRPC]
        protected void TaskUpdateRPC(string playerId)
        {
            var spawnedCharacter = SceneSingleton<SpawnManager>.Instance.GetCharacter(playerId);
            if (TryGetTask(out var task) &&
                spawnedCharacter.ItemController.HasItem(taskInfo.itemUsed))
            {
                task.state = GameTaskState.DoFirstAction;
                SceneSingleton<Game.Phases.ProgressManager>.Instance.OnTaskUpdate(spawnedCharacter, task);
                StartCoroutine(ApplyItem(spawnedCharacter));
            }
        }

        IEnumerator ApplyItem(SpawnedCharacter character)
        {
            // The item is removed at the end of the frame, after the task state and progress have
            // already been updated.
            yield return new WaitForEndOfFrame();
            character.ItemController.RemoveItem(taskInfo.itemUsed, false);
            SetActiveAppliedItem(true);
        }

        /// <summary>
        /// Finds the first task with the same name whose state is ApplyItem, and returns false when
        /// there is none, e.g. once the task has moved on to DoFirstAction.
        /// </summary>
        bool TryGetTask(out GameTask result)
        {
            return TaskManager.Tasks.TryGetFirst(x => x.name == taskInfo.name &&
                                                      x.state == GameTaskState.ApplyItem, out result);
        }

        public void SetActiveAppliedItem(bool active)
        {
            appliedItem.SetActive(active);
            taskMarkers.ForEach(x => x.gameObject.SetActive(active));
        }

        public override void Reset()
        {
            base.Reset();
            SetActiveAppliedItem(false);
            IsActive = false;
        }
    }
}
