using System;
using System.Collections;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects.Interactive.Events;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using Opsive.UltimateCharacterController.Traits;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    public class ActionSubtaskLocation : MasterInteractable, IInteractableTarget
    {
        [SerializeField] private TaskInfo taskInfo;
        /// <summary>
        /// Starts as an empty delegate, so onCompleted() can be invoked without a null check.
        /// </summary>
        public event Action onCompleted = () => { };

        private ApplySubtaskLocation applyLocation;
        private MiniGameAbility miniGameAbility;
        private ActionSubtaskState state;
        private bool canCancel;
        /// <summary>
        /// Cached task lookup; Reset clears it so the next query searches TaskManager again.
        /// </summary>
        private GameTask taskCash;

        private TaskManager TaskManager => TaskManager.Instance;
        private MessageManager MessageManager => MessageManager.Instance;
        
        /// <summary>
        /// Every assignment dispatches ActionSubtaskStateChanged, even if the value is unchanged.
        /// </summary>
        public ActionSubtaskState State
        {
            get => state;
            set
            {
                state = value;
                EventBus.Dispatch(new ActionSubtaskStateChanged(this, value));
            }
        }

        public TaskInfo TaskInfo => taskInfo;
        public bool IsActive => TryGetTask(out var task);
        public bool Completed { get; private set; }

        protected override void Start()
        {
            base.Start();
            applyLocation = GetComponentInParent<ActionObjectsZone>().ApplyLocation;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            EventBus.Subscribe<InteractableActionPerformed>(OnInteractableActionPerformed);
        }

        private void OnInteractableActionPerformed(InteractableActionPerformed e)
        {
            // The event bus reaches every subscriber, so events for other interactables are
            // ignored here.
            if (e.interactable != this) return;
            Logger.Log(e.interactable.name, e.action);

            switch (e.action)
            {
                case InteractableAction.Use:
                    State = ActionSubtaskState.InProgress;
                    break;
                case InteractableAction.Complete:
                    State = ActionSubtaskState.Done;
                    break;
                case InteractableAction.Cancel:
                    State = ActionSubtaskState.ToDo;
                    break;
                case InteractableAction.Reset:
                    State = ActionSubtaskState.Disabled;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void Update()
        {
            // canCancel becomes true only 0.1 s after the mini-game starts, so the key press that
            // started it cannot cancel it at once.
            if (canCancel)
            {
                // && binds tighter than ||: Pause always exits, while CancelMiniGame exits only if
                // the ability allows cancelling.
                var canExit = RewiredController.GetButtonDown("Pause") ||
                              RewiredController.GetButtonDown("CancelMiniGame") &&
                              (miniGameAbility?.CanCancel ?? false);

                if (canExit)
                {
                    // Only the client whose character holds the interaction may cancel it.
                    if (LocalCharacter != null && LocalCharacter.Id == CurrentPlayerId)
                    {
                        FinishInteraction(InteractableAction.Cancel);
                    }
                }
            }
        }

        bool IInteractableTarget.CanInteract(GameObject character)
        {
            var spawnedCharacter = SpawnManager.Instance.GetCharacter(character);

            // Refuses once this location has completed, when no matching task is in an active
            // state, and for monsters or characters already in a mini-game.
            return !Completed && IsActive && !spawnedCharacter.IsMonsterForm() &&
                   !spawnedCharacter.MiniGameAbility.Playing;
        }

        void IInteractableTarget.Interact(GameObject character)
        {
            canCancel = false;
            StartCoroutine(InteractRoutine(character));
        }

        private IEnumerator InteractRoutine(GameObject character)
        {
            var spawnedCharacter = SpawnManager.Instance.GetCharacter(character);
            miniGameAbility = spawnedCharacter.MiniGameAbility;
            miniGameAbility.StartAbility(taskInfo.gameType);

            yield return new WaitForSeconds(0.1f);
            canCancel = true;

            // Waits while the interaction is busy, the character is alive and not stunned, and the
            // game is still playing; a cancel elsewhere clears IsBusy and ends the wait.
            yield return new WaitWhile(() => IsBusy && spawnedCharacter.IsAlive() &&
                                             !spawnedCharacter.IsStunned() && miniGameAbility.Playing);

            if (spawnedCharacter.IsAlive())
            {
                // Reports progress only if the game really completed and the interaction was not
                // cancelled or interrupted by a stun.
                if (IsBusy && !spawnedCharacter.IsStunned() && miniGameAbility.Completed)
                {
                    PhotonView.RPC(nameof(TaskUpdateRPC), RpcTarget.All, spawnedCharacter.Id);
                }

                if (miniGameAbility.IsActive)
                {
                    miniGameAbility.StopAbility();
                }
            }

            // Always finishes with the default Complete action; if the interaction was already
            // cancelled, IsBusy is false and the call does nothing.
            FinishInteraction();
        }

        [PunRPC]
        protected void TaskUpdateRPC(string playerId)
        {
            // Runs on every client, so each client's copy of the task advances the same way.
            if (TryGetTask(out var task))
            {
                var character = SpawnManager.Instance.GetCharacter(playerId);

                // The first action moves the task from DoFirstAction to DoOtherActions and reports
                // that once.
                if (task.state != GameTaskState.DoOtherActions)
                {
                    task.state = GameTaskState.DoOtherActions;
                    ProgressManager.Instance.OnTaskUpdate(character, task);
                }

                task.completedActionCount++;
                PlayFabGameEventHandler.OnPlayerTaskActionComplete(character, task);

                // With actionCount 3, the third call raises completedActionCount to 3, marks the
                // task Completed and shows the done message to the local player.
                if (task.completedActionCount == task.actionCount)
                {
                    task.state = GameTaskState.Completed;
                    ProgressManager.Instance.OnTaskUpdate(character, task);

                    if (character.IsLocalPlayer)
                    {
                        MessageManager.ShowCommonMessage(taskInfo.doneMessage.mTerm, MessageManager.SuccessColor);
                    }
                }

                // Set after any counted action, so this location cannot be used again until Reset.
                Completed = true;
                onCompleted();
            }
        }
        
        /// <summary>
        /// Matches on both task name and apply location, and counts the task as active only while
        /// it is in DoFirstAction or DoOtherActions.
        /// </summary>
        private bool TryGetTask(out GameTask result)
        {
            if (taskCash == null)
            {
                TaskManager.Tasks.TryGetFirst(task =>
                    task.name == taskInfo.name && task.applyLocation == applyLocation.name, out taskCash);
            }

            result = taskCash;
            return taskCash != null && (taskCash.state == GameTaskState.DoFirstAction ||
                                        taskCash.state == GameTaskState.DoOtherActions);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventBus.Unsubscribe<InteractableActionPerformed>(OnInteractableActionPerformed);
        }

        public override void Reset()
        {
            base.Reset();
            Completed = false;
            // Clearing the cache is needed because a new round may put a different task object in
            // TaskManager.
            taskCash = null;
        }
    }
}
