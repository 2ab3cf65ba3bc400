/*
 * Makes a bot deliver a carried task item. It finds the subtask location that currently accepts
 * this character, walks to a nav-mesh point near it, and interacts once it is within reach. If no
 * reachable point exists, it drops the item instead. _currentLocation and _subtaskPoint persist
 * between PerformAction calls and are cleared on state entry, and leaving the state tries to drop
 * the item.
 */
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Photon.Pun;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionCarryBox : AIAction
    {
        /// <summary>
        /// Vector3.zero marks that no destination has been chosen yet.
        /// </summary>
        private Vector3 _subtaskPoint;

        private Opsive.UltimateCharacterController.Character.UltimateCharacterLocomotion _character;
        private PunNavMeshAgentMovement _navMeshAgent;

        /// <summary>
        /// Gathered once at initialization, so only locations present at that moment are searched.
        /// </summary>
        private ApplySubtaskLocation[] _subtaskLocations;

        private ApplySubtaskLocation _currentLocation;

        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;
            _navMeshAgent = _character.GetAbility<PunNavMeshAgentMovement>();
            _subtaskLocations = FindObjectsOfType<ApplySubtaskLocation>();

            base.Initialization();
        }

        public override void PerformAction()
        {
            if (_currentLocation == null)
            {
                _currentLocation = GetCurrentLocation();
            }

            if (_currentLocation == null)
            {
                return;
            }

            // The nav-mesh point must lie within 2.5 units of the location and be connected to the
            // bot by a path; otherwise the item is dropped rather than carried toward an
            // unreachable spot.
            if (_subtaskPoint == Vector3.zero)
            {
                if (_navMeshAgent.TryGetNavMeshPoint(_currentLocation.transform.position, out var navMeshPoint, 2.5f) && _navMeshAgent.HasPathConnecting(navMeshPoint))
                {
                    _subtaskPoint = navMeshPoint;
                    _navMeshAgent.SetDestination(_subtaskPoint);
                }
                else
                {
                    DropBox();
                }
            }
            else if (_navMeshAgent.NearPoint(_subtaskPoint, 0.8f))
            {
                // Within 0.8 units of the point, the bot halts and, if the location still accepts
                // it, interacts and dispatches an analytics event.
                _navMeshAgent.StopMovement();

                if (_currentLocation.CanInteract(_character.GameObject))
                {
                    _currentLocation.Interact(_character.GameObject);

                    EventBus.Dispatch(new UserEvent("bot_action", (object)"apply_box"));
                }
            }
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            _subtaskPoint = Vector3.zero;
            _currentLocation = null;
        }

        public override void OnExitState()
        {
            base.OnExitState();

            DropBox();
        }

        private ApplySubtaskLocation GetCurrentLocation()
        {
            // SingleOrDefault returns null when no location accepts the character and throws when
            // more than one does.
            return _subtaskLocations.SingleOrDefault(x => x.CanInteract(_character.GameObject));
        }

        private void DropBox()
        {
            // Dropping happens only on the master client and only while a task item is held.
            if (PhotonNetwork.IsMasterClient && _brain.Owner.ItemController.HasAnyTaskItem())
            {
                _character.GetAbility<Opsive.UltimateCharacterController.Character.Abilities.Items.Drop>().StartAbility();
            }
        }
    }
}
