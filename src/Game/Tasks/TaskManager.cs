/*
 * Hands out tasks for a round and prepares their scene locations on every client. Awake gathers
 * all pickup, apply and action locations, including inactive ones, and hides the pickups. The
 * master client draws tasks for the number of living characters, serializes them to JSON and sends
 * one RPC to all clients. Every client, the master included, then builds its tasks array and
 * activates locations from that same data.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Serialization;
using I2.Loc;
using Newtonsoft.Json;
using Photon.Pun;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Tasks
{
    /// <summary>
    /// A PhotonView is required because assignment is sent through photonView.RPC.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class TaskManager : Utility.SceneSingleton<TaskManager>, IResettable
    {
     
        [SerializeField] private LocalizedString monsterTask;
        [SerializeField] private LocalizedString monsterEscapeTask;
        [SerializeField] private LocalizedString lootTask;
        [SerializeField] private LocalizedString sabotageTask;
        [SerializeField] private LocalizedString hatchTask;
        [SerializeField] private LocalizedString gateTask;

        [SerializeField] private Color defaultTaskColor;
        [SerializeField] private Color processingTaskColor;
        [SerializeField] private Color completedTaskColor;
        [SerializeField] private Color escapeTaskColor;
        [SerializeField] private Color monsterTaskColor;
        [SerializeField] private Color sabotageTaskColor;
        [SerializeField] private Color fakeTaskColor;
        [SerializeField] private TaskInfo[] taskInfos;

        /// <summary>
        /// The key is the number of alive characters, from 1 to 9, and any other count makes the
        /// lookup throw. Single plus double gives how many tasks are drawn; for example, 5 players
        /// draw 1 + 3 = 4.
        /// </summary>
        public static readonly Dictionary<int, TaskManagerConfig> Configs = new()
        {
            {
                1, new TaskManagerConfig {victoryTaskCount = 1, singleTaskCount = 1, doubleTaskCount = 3}
            },
            {
                2, new TaskManagerConfig {victoryTaskCount = 1, singleTaskCount = 1, doubleTaskCount = 3}
            },
            {
                3, new TaskManagerConfig {victoryTaskCount = 2, singleTaskCount = 1, doubleTaskCount = 2}
            },
            {
                4, new TaskManagerConfig {victoryTaskCount = 2, singleTaskCount = 0, doubleTaskCount = 3}
            },
            {
                5, new TaskManagerConfig {victoryTaskCount = 3, singleTaskCount = 1, doubleTaskCount = 3}
            },
            {
                6, new TaskManagerConfig {victoryTaskCount = 3, singleTaskCount = 0, doubleTaskCount = 4}
            },
            {
                7, new TaskManagerConfig {victoryTaskCount = 4, singleTaskCount = 1, doubleTaskCount = 4}
            },
            {
                8, new TaskManagerConfig {victoryTaskCount = 4, singleTaskCount = 0, doubleTaskCount = 5}
            },
            {
                9, new TaskManagerConfig {victoryTaskCount = 5, singleTaskCount = 1, doubleTaskCount = 5}
            }
        };

        /// <summary>
        /// These are filled once in Awake and matched to tasks by object name, so names must be
        /// unique for the Single lookups to succeed.
        /// </summary>
        private PickupSubtaskLocation[] pickupSubtaskLocations;
        private ApplySubtaskLocation[] applySubtaskLocations;
        private ActionSubtaskLocation[] actionSubtaskLocations;

        public TaskManagerConfig CurrentConfig { get; private set; }

        public TaskInfo[] Infos => taskInfos;
        public GameTask[] Tasks => tasks;
        GameTask[] tasks = Array.Empty<GameTask>();

        public LocalizedString MonsterTask => monsterTask;
        public LocalizedString MonsterEscapeTask => monsterEscapeTask;
        public LocalizedString LootTask => lootTask;
        public LocalizedString SabotageTask => sabotageTask;
        public LocalizedString HatchTask => hatchTask;
        public LocalizedString GateTask => gateTask;

        public Color DefaultTaskColor => defaultTaskColor;
        public Color ProcessingTaskColor => processingTaskColor;
        public Color CompletedTaskColor => completedTaskColor;
        public Color EscapeTaskColor => escapeTaskColor;
        public Color MonsterTaskColor => monsterTaskColor;
        public Color SabotageTaskColor => sabotageTaskColor;
        public Color FakeTaskColor => fakeTaskColor;

        void Awake()
        {
            // Passing true includes inactive objects, which is needed because pickup locations
            // stay disabled until a task uses them.
            pickupSubtaskLocations = FindObjectsOfType<PickupSubtaskLocation>(true);
            applySubtaskLocations = FindObjectsOfType<ApplySubtaskLocation>(true);
            actionSubtaskLocations = FindObjectsOfType<ActionSubtaskLocation>(true);

            // At scene start this hides every pickup location.
            Reset();
        }

        public void AssignTasks()
        {
            logger.Trace("AssignTasks", PhotonNetwork.IsMasterClient ? "Master" : string.Empty);

            // Only the master generates tasks, so all clients share one random draw instead of
            // each shuffling its own.
            if (!PhotonNetwork.IsMasterClient)
            {
                return;
            }

            // Only living characters are counted, and that count later selects the config.
            var alive = SpawnManager.Instance.GetCharacters().Where(player => player.IsAlive()).ToArray();
            var json = JsonHelper.ToJson(GenerateTasks(alive.Length));
            // RpcTarget.All also runs the RPC on the master, so its state is set the same way as
            // everyone else's. The count travels with the JSON so that receivers pick the same
            // config.
            photonView.RPC(nameof(AssignTasksRPC), RpcTarget.All, json, alive.Length);
        }

        [PunRPC]
        private void AssignTasksRPC(string json, int playerCount)
        {
            // This throws when playerCount is not a key of Configs.
            CurrentConfig = Configs[playerCount];
            tasks = JsonHelper.FromJson<GameTask>(json);
            Debug.Log($"AssignTasksRPC {tasks.Length}. Master is {PhotonNetwork.MasterClient.NickName}");

            foreach (var task in tasks)
            {
                InitLocations(task);
            }

            PlayFabGameEventHandler.OnTasksAssign(tasks);
            // The local player is flagged only after all task locations have been initialised.
            PhotonNetwork.LocalPlayer.SetTasksAssigned();
        }

        private void InitLocations(GameTask task)
        {
            // Single throws unless exactly one info has the task's name.
            var info = taskInfos.Single(info => info.name == task.name);

            var applyLocation = applySubtaskLocations.Single(location => location.name.Equals(task.applyLocation));
            applyLocation.IsActive = true;

            // A PickupItem task reveals its pickup location. A DoFirstAction task skips pickup by
            // showing the item as already applied. Any other starting state throws.
            switch (task.state)
            {
                case GameTaskState.PickupItem:
                {
                    var pickupLocation =
                        pickupSubtaskLocations.Single(location => location.name.Equals(task.pickupLocation));
                    pickupLocation.gameObject.SetActive(true);
                }
                    break;
                case GameTaskState.DoFirstAction:
                    applyLocation.SetActiveAppliedItem(true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(task), task.state, "Incorrect initial task state");
            }

            actionSubtaskLocations.Where(location => location.TaskInfo == info).ForEach(location =>
                location.State = ActionSubtaskState.ToDo);
        }

        private GameTask[] GenerateTasks(int playerCount)
        {
            var config = Configs[playerCount];
            var totalTasks = config.doubleTaskCount + config.singleTaskCount;

            // Shuffle then Take draws distinct task kinds, and fewer come out if taskInfos is
            // shorter than the total. Each task gets one random pickup location and one random
            // apply location of its kind, and a fixed actionCount of 3.
            var taskArray = taskInfos.Shuffle().Take(totalTasks).Select(info => new GameTask
            {
                name = info.name,
                pickupLocation =
                    pickupSubtaskLocations.Where(x => x.TaskInfo == info).ToArray().Random().name,
                applyLocation = applySubtaskLocations.Where(x => x.TaskInfo == info).ToArray().Random().name,
                actionCount = 3,
                state = GameTaskState.PickupItem
            }).ToArray();

            if (config.singleTaskCount > 0)
            {
                // The first singleTaskCount drawn tasks start at DoFirstAction and skip pickup.
                // The rest stay at PickupItem.
                taskArray.Take(config.singleTaskCount).ForEach(x => x.state = GameTaskState.DoFirstAction);
            }

            return taskArray;
        }

        public void Reset()
        {
            CurrentConfig = null;
            tasks = Array.Empty<GameTask>();
            // Only pickup locations are hidden here, while apply and action locations keep their
            // current state.
            pickupSubtaskLocations.ForEach(x => x.gameObject.SetActive(false));
        }
    }

    /// <summary>
    /// A row of Configs, where singleTaskCount plus doubleTaskCount sets how many tasks are drawn,
    /// and singleTaskCount alone sets how many skip pickup.
    /// </summary>
    [Serializable]
    public class TaskManagerConfig
    {
        public int victoryTaskCount;
        public int singleTaskCount;
        public int doubleTaskCount;
    }
}
