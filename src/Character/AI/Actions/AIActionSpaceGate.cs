/*
 * Guides a bot through a space gate in three legs, from the before point to the gate point to the
 * after point, then hands over to the GateEscape state. OnEnterState picks the gate set whose
 * before point has the shortest nav mesh path and clears the target. PerformAction then steers
 * between that set's points, advancing only when a path reaches the next one. The scene's move
 * point manager must be an AISpaceMovePointManager, or the cast throws.
 */
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.AI;
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionSpaceGate : AIAction
    {
        private Vector3 _targetPosition;
        private PatrolPoint _targetPoint;
        /// <summary>
        /// The gate set chosen in OnEnterState; PerformAction picks one itself if it is still null.
        /// </summary>
        private SpaceGatePoints _spaceGatePoints;
        
        private PunNavMeshAgentMovement _navMeshAgent;
        
        public override void Initialization()
        {
            UltimateCharacterLocomotion character = GetComponentInParent<UltimateCharacterLocomotion>();
            _navMeshAgent = character.GetAbility<PunNavMeshAgentMovement>();
            base.Initialization();
        }

        public override void PerformAction()
        {
            // Zero means the first leg has not started yet.
            if (_targetPosition == Vector3.zero)
            {
                if (_spaceGatePoints == null)
                {
                    _spaceGatePoints = GetSpaceGatePoints();
                }
                    
                _targetPoint = _spaceGatePoints.beforeSpaceGatePoint;
                // The sampled position is snapped to the nav mesh, within 2.5 units, before it
                // becomes the destination.
                _navMeshAgent.TryGetNavMeshPoint(_targetPoint.GetPointInsideCircle(), out _targetPosition, 2.5f);
                _navMeshAgent.SetDestination(_targetPosition);
            }
            
            // Arrival within 0.5 units; _targetPoint tells which leg has just finished.
            if (_targetPosition != Vector3.zero && _navMeshAgent.NearPoint(_targetPosition, 0.5f))
            {
                if (_targetPoint == _spaceGatePoints.beforeSpaceGatePoint)
                {
                    _navMeshAgent.StopMovement();
                    // If the next point has no reachable nav mesh position, the target is kept,
                    // and the check repeats on the next tick with a new sample.
                    if (_navMeshAgent.TryGetNavMeshPoint(_spaceGatePoints.spaceGatePoint.GetPointInsideCircle(), 
                            out var point2, 2.5f) && _navMeshAgent.HasPathConnecting(point2))
                    {
                        _targetPosition = point2;
                        _targetPoint = _spaceGatePoints.spaceGatePoint;
                        _navMeshAgent.SetDestination(_targetPosition);
                    }
                }
                else if (_targetPoint == _spaceGatePoints.spaceGatePoint)
                {
                    _navMeshAgent.StopMovement();
                    if (_navMeshAgent.TryGetNavMeshPoint(_spaceGatePoints.afterSpaceGatePoint.GetPointInsideCircle(), 
                            out var point2, 2.5f) && _navMeshAgent.HasPathConnecting(point2))
                    {
                        _targetPosition = point2;
                        _targetPoint = _spaceGatePoints.afterSpaceGatePoint;
                        _navMeshAgent.SetDestination(_targetPosition);
                    }
                }
                else if (_targetPoint == _spaceGatePoints.afterSpaceGatePoint)
                {
                    // Reaching the after point ends this state, and GateEscape takes over from
                    // beyond the gate.
                    _brain.TransitionToState("GateEscape");
                }
            }
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            _spaceGatePoints = GetSpaceGatePoints();
            _targetPosition = Vector3.zero;
            _targetPoint = null;
        }

        private SpaceGatePoints GetSpaceGatePoints()
        {
            SpaceGatePoints[] spaceGatePointsArray =
                ((AISpaceMovePointManager)SceneSingleton<AIMovePointManager>.Instance).SpaceGatePoints;
            // Starts with the first set and switches to any later set whose path is strictly
            // shorter. For example, lengths 12, 8 and 10 choose the second set. The array must
            // hold at least one set.
            SpaceGatePoints result = spaceGatePointsArray[0];
            _navMeshAgent.TryGetPathLength(result.beforeSpaceGatePoint.Position, out var distance);
            for (int i = 1; i < spaceGatePointsArray.Length; i++)
            {
                if (_navMeshAgent.TryGetPathLength(spaceGatePointsArray[i].beforeSpaceGatePoint.Position, out var length) && length < distance)
                {
                    distance = length;
                    result = spaceGatePointsArray[i];
                }
            }

            return result;
        }
    }
}
