/*
 * Builds the local player's task list from PlayerTasksUpdated events and adds a sabotage entry
 * while a sabotage is active. Each update clears the list and rebuilds it in a fixed order:
 * monster task, escape task, a fake-task block for monsters from the Tasks phase on, the sabotage
 * entry, then the remaining tasks. A sabotage flag persists across rebuilds, and Reset clears both
 * the list and the flag.
 */
using UnityEngine;
using System.Linq;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Pun;

namespace ElteVan.Mimicry.UI.Game.Tasks
{
    public class TaskPanel : MonoBehaviour, IResettable
    {
        private readonly Subscriptions subscriptions = new Subscriptions();

        [SerializeField]
        private TaskInfo taskInfoPrefab;
        [SerializeField]
        private GameObject fakeTasksPrefab;

        private TaskInfo sabotageTask;
        private bool sabotageActive;

        private TaskManager TaskManager => TaskManager.Instance;

        // Unity methods.
        private void Awake()
        {
            subscriptions
                .Add(EventBus.Subscribe<PlayerTasksUpdated>(args => UpdateTasks(args.playerTasks)))
                .Add(EventBus.Subscribe<SabotageActivated>(OnSabotageActivated))
                .Add(EventBus.Subscribe<SabotageDeactivated>(args => OnSabotageDeactivated()));

            Clear(); // Initialization.
        }
        private void UpdateTasks(PlayerTask[] playerTasks)
        {
            // The role and phase checks below need room state, so updates arriving outside a room
            // are dropped.
            if (PhotonNetwork.CurrentRoom == null) { return; }

            Clear();

            bool isMonster = false;
            // The escape task is identified only by its color. SingleOrDefault throws if more than
            // one task has that color.
            PlayerTask finalTask = playerTasks.SingleOrDefault(x => x.Color == TaskManager.EscapeTaskColor);
            if (PhotonNetwork.LocalPlayer.IsMonster())
            {
                AddTask(TaskManager.MonsterTask.mTerm, TaskManager.MonsterTaskColor);
                isMonster = true;
            }
            if (finalTask != null)
            {
                AddTask(finalTask.DescriptionTerm, finalTask.Color);
            }
            if (isMonster && PhotonNetwork.CurrentRoom.GetGamePhase() >= GamePhase.Tasks)
            {
                Instantiate(fakeTasksPrefab, gameObject.transform);
            }
            if (sabotageActive)
            {
                // The rebuild destroyed the previous entry, so a new one is made from
                // TaskManager's sabotage term and color rather than from the activation event.
                sabotageTask = AddTask(TaskManager.SabotageTask.mTerm, TaskManager.SabotageTaskColor);
            }

            // Monsters see their real task terms recolored with the fake-task color. Tasks with
            // empty terms, and the escape task already added above, are skipped.
            foreach (PlayerTask playerTask in playerTasks)
            {
                if (playerTask != finalTask && !string.IsNullOrEmpty(playerTask.DescriptionTerm))
                {
                    AddTask(playerTask.DescriptionTerm, isMonster ? TaskManager.FakeTaskColor : playerTask.Color);
                }
            }
        }
        private void OnSabotageActivated(SabotageActivated args)
        {
            // Monsters get neither the flag nor the entry. For other players the new entry is
            // moved to the top, while a later rebuild places it after the escape task.
            if (!PhotonNetwork.LocalPlayer.IsMonster())
            {
                sabotageActive = true;
                sabotageTask = AddTask(args.term, args.color);
                sabotageTask.transform.SetAsFirstSibling();
            }
        }
        private void OnSabotageDeactivated()
        {
            sabotageActive = false;
            if (sabotageTask != null)
            {
                Destroy(sabotageTask.gameObject);
            }
        }
        private TaskInfo AddTask(string term, Color color)
        {
            TaskInfo taskItem = Instantiate(taskInfoPrefab, gameObject.transform);
            taskItem.Term = term;
            taskItem.Color = color;

            return taskItem;
        }
        private void Clear()
        {
            gameObject.DestroyChildren();
        }
        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }

        // IResettable.
        public void Reset()
        {
            // Clearing the flag keeps the next rebuild from adding a sabotage entry again.
            Clear();
            sabotageActive = false;
        }
    }
}
