/*
 * Decides whether the bot should work on a subtask. It returns false when remote config turns bot
 * tasks off. It returns true at once while a subtask location is in use or a mini game is playing.
 * Otherwise it runs a throttled search for any free location this bot can interact with whose task
 * is not ignored.
 */
using Photon.Pun;

using System.Linq;
using ElteVan.Mimicry.Character.AI.Actions;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;

using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions
{
    public class AIDecisionHasSubtask : AIDecision
    {
        [SerializeField]
        private TaskInfo[] ignoreTasks;
        [SerializeField]
        private float checkPeriod;

        private ActionSubtaskLocation[] _subtaskLocations;

        private AIActionSubtask _actionSubtask;

        private float _lastCheckTime;

        private RemoteConfigManager RemoteConfig => SceneSingleton<RemoteConfigManager>.Instance;

        public override void Initialization()
        {
            _subtaskLocations = FindObjectsOfType<ActionSubtaskLocation>();
            _actionSubtask = GetComponent<AIActionSubtask>();

            base.Initialization();
        }

        public override bool Decide()
        {
            if (!RemoteConfig.CurrentConfig.botTasks)
            {
                return false;
            }

            if (_actionSubtask.CurrentLocation != null || _brain.Owner.MiniGameAbility.Playing)
            {
                return true;
            }

            // With checkPeriod 2 and the last check at 10 s, calls before 12 s return false
            // without searching.
            if (_lastCheckTime + checkPeriod > Time.time)
            {
                return false;
            }

            _lastCheckTime = Time.time;

            // Locations in AIActionSubtask's shared busy set are excluded before each location is
            // tested.
            return _subtaskLocations
                .Except(AIActionSubtask.BusySubtaskLocations)
                .ToArray()
                .Any(x => !ignoreTasks.Contains(x.TaskInfo) && x.CanInteract(_brain.gameObject));
        }
    }
}
