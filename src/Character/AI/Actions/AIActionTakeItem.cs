/*
 * Walks a bot to the interactable its brain has chosen and interacts with it once there.
 * PerformAction is polled: the first call picks a navmesh point near the item and sets the
 * destination, and later calls wait until the bot is within one unit. A short routine then does
 * the interaction and clears the brain's target. An item with no reachable point is stored in
 * IgnoreInteractable and dropped from the brain.
 */
using System.Collections;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionTakeItem : AIAction
    {
        /// <summary>
        /// Holds the last interactable found to be unreachable; this class only writes it.
        /// </summary>
        public Interactable IgnoreInteractable { get; private set; }
        
        private Vector3 _interactablePoint;
        private UltimateCharacterLocomotion _character;
        private PunNavMeshAgentMovement _navMeshAgent;
        private bool _isTake;
        
        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;
            _navMeshAgent = _character.GetAbility<PunNavMeshAgentMovement>();
            
            base.Initialization();
        }
        
        public override void PerformAction()
        {
            if (_brain.Interactable == null || _isTake)
            {
                return;
            }
            
            if (_interactablePoint == Vector3.zero)
            {
                // The goal is a point within 0.5 units of the item, snapped to the navmesh within
                // 2.5 units. A failed snap or an unconnected path abandons the item instead of
                // retrying.
                Vector3 position = _navMeshAgent.GetPointInsideCircle(_brain.Interactable.transform.position, 0.5f);
                
                if (!_navMeshAgent.TryGetNavMeshPoint(position, out Vector3 subtaskPoint, 2.5f))
                {
                    IgnoreInteractable = _brain.Interactable;
                    _brain.Interactable = null;
                    return;
                }
                
                if (!_navMeshAgent.HasPathConnecting(subtaskPoint))
                {
                    IgnoreInteractable = _brain.Interactable;
                    _brain.Interactable = null;
                    return;
                }
                
                _interactablePoint = subtaskPoint;
                _navMeshAgent.SetDestination(_interactablePoint);
            }
            else if (_navMeshAgent.NearPoint(_interactablePoint, 1f))
            {
                _isTake = true;
                _navMeshAgent.StopMovement(); 
                StartCoroutine(InteractRoutine());
            }
        }
        
        public override void OnEnterState()
        {
            base.OnEnterState();
            _interactablePoint = Vector3.zero;
            _isTake = false;
        }
        
        private IEnumerator InteractRoutine()
        {
            yield return new WaitForSeconds(0.5f);
            
            // The brain's interactable is checked again after the half-second wait because it may
            // have been cleared or become unusable in the meantime.
            if (_brain.Interactable != null && _brain.Interactable.CanInteract(_character.GameObject))
            {
                _brain.Interactable.Interact(_character.GameObject);
            }
            
            _isTake = false;
            // Clearing the brain's interactable makes PerformAction idle until a new one is
            // assigned.
            _brain.Interactable = null;
            _interactablePoint = Vector3.zero;
        }
    }
}
