/*
 * Drives a bot through interactive subtask locations. It claims a free location, walks to the
 * navmesh point next to that location's marker, interacts, waits out any mini-game, then moves on
 * to another location of the same task. PerformAction is polled repeatedly and advances one step
 * per call, using _isAction and a zero _subtaskPoint as its progress flags. The static
 * BusySubtaskLocations list is shared by every instance, so a location one bot has claimed is
 * skipped by the others until ActionRoutine or OnExitState releases it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.UI.Markers;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using Opsive.UltimateCharacterController.Character;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionSubtask : AIAction
    {
        /// <summary>
        /// Claim list shared by all bots; entries are added in TryGetCurrentLocation and removed
        /// when a routine finishes or the state exits.
        /// </summary>
        public static List<ActionSubtaskLocation> BusySubtaskLocations = new();
        
        public ActionSubtaskLocation CurrentLocation => _currentLocation;
        
        /// <summary>
        /// Vector3.zero means no destination has been chosen yet; ResetFields restores it so the
        /// next call picks a fresh point.
        /// </summary>
        private Vector3 _subtaskPoint;
        private UltimateCharacterLocomotion _character;
        private PunNavMeshAgentMovement _navMeshAgent;
        
        private ActionSubtaskLocation[] _subtaskLocations;
        private ActionSubtaskMarker[] _subtaskMarkers;
        private ActionSubtaskLocation _currentLocation;
        
        private bool _isAction;

        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;
            _navMeshAgent = _character.GetAbility<PunNavMeshAgentMovement>();
            // Locations and markers are gathered once, including inactive objects, so ones
            // activated later can still be chosen.
            _subtaskLocations = FindObjectsOfType<ActionSubtaskLocation>(true);
            _subtaskMarkers = FindObjectsOfType<ActionSubtaskMarker>(true);
            
            base.Initialization();
        }
        
        public override void PerformAction()
        {
            // Nothing advances while a routine is running or while the owner is inside a
            // mini-game.
            if (_isAction || _brain.Owner.MiniGameAbility.Playing)
            {
                return;
            }

            if (_currentLocation == null)
            {
                if (!TryGetCurrentLocation(null))
                {
                    return;
                }
            }
            
            // Single requires exactly one marker bound to the location and throws otherwise. If
            // the navmesh sample within 2.5 units or the path check fails, the call returns with
            // the location still claimed and tries again on the next call.
            if (_subtaskPoint == Vector3.zero)
            {
                ActionSubtaskMarker subtaskMarker = _subtaskMarkers.Single(x => x.ActionSubtask == _currentLocation);
                
                Vector3 position = subtaskMarker.transform.position;
                
                if (!_navMeshAgent.TryGetNavMeshPoint(position, out Vector3 subtaskPoint, 2.5f))
                {
                    return;
                }
                
                if (!_navMeshAgent.HasPathConnecting(subtaskPoint))
                {
                    return;
                }
                
                _subtaskPoint = subtaskPoint;
                _navMeshAgent.SetDestination(_subtaskPoint);
            }
            else if (_navMeshAgent.NearPoint(_subtaskPoint, 0.8f))
            {
                // Once the bot is within 0.8 units of the point, movement stops and the routine
                // takes over until it clears _isAction.
                _isAction = true;
                _navMeshAgent.StopMovement(); 
                StartCoroutine(ActionRoutine(_currentLocation));
            }
        }
        
        public override void OnEnterState()
        {
            base.OnEnterState();
            // A routine left running from an earlier entry would claim over this entry's location.
            StopAllCoroutines();
            ResetFields();
            _currentLocation = null;
        }
        
        public override void OnExitState()
        {
            base.OnExitState();
            // Releases this bot's claim so other bots can take the location.
            if (_currentLocation != null)
            {
                BusySubtaskLocations.Remove(_currentLocation);
                _currentLocation = null;
            }
        }
        
        private IEnumerator ActionRoutine(ActionSubtaskLocation location)
        {
            // If the location no longer accepts this character, the interaction is skipped, but
            // the claim is still released below.
            if (location.CanInteract(_character.GameObject))
            {
                location.Interact(_character.GameObject);
                
                // The fixed one-second wait comes before the WaitWhile checks for a mini-game; a
                // dead owner ends that wait early.
                yield return new WaitForSeconds(1f);
                
                yield return new WaitWhile(()=> _brain.Owner.IsAlive() && _brain.Owner.MiniGameAbility.Playing);
                
                if (location.Completed)
                {
                    EventBus.Dispatch(new UserEvent("bot_action", "subtask_completed"));
                }
            }
            
            ResetFields();
            
            // The claim is released before the next location is chosen, so the same location can
            // be picked again if it still accepts the character.
            BusySubtaskLocations.Remove(location);
            
            if (ActionInProgress == false)
            {
                _currentLocation = null;
                yield break;
            }
            
            // Prefers a location with the finished one's TaskInfo; if none fits, _currentLocation
            // stays null and the next PerformAction falls back to any free location.
            TryGetCurrentLocation(location);
        }
        
        private bool TryGetCurrentLocation(ActionSubtaskLocation lastLocation)
        {
            // Claimed locations are excluded, the rest are reordered by Shuffle, and
            // FirstOrDefault takes the first one the character can interact with.
            ActionSubtaskLocation[] subtaskLocations = _subtaskLocations.Except(BusySubtaskLocations).Shuffle().ToArray();
            
            _currentLocation = lastLocation != null
                ? subtaskLocations.FirstOrDefault(x => x.TaskInfo == lastLocation.TaskInfo && x.CanInteract(_character.GameObject))
                : subtaskLocations.FirstOrDefault(x => x.CanInteract(_character.GameObject));
            
            if (_currentLocation != null)
            {
                BusySubtaskLocations.Add(_currentLocation);
            }
            
            return _currentLocation != null;
        }
        
        private void ResetFields()
        {
            _subtaskPoint = Vector3.zero;
            _isAction = false;
        }
    }
}
