/*
 * Moves a bot between patrol points, marking each point it heads for as busy. PerformAction starts
 * the GetNextPoint coroutine when no point is held or when the bot has arrived, and _canMove keeps
 * the arrival check from starting the coroutine again while a pick is pending. The coroutine waits
 * briefly, then picks a random point from the manager's free points or, if there are none, any
 * point except the current one. It marks that point busy and sends a nav mesh position near it.
 * Entering and leaving the state both release the held point.
 */
using System.Collections;
using ElteVan.Mimicry.AI;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using Opsive.Shared.StateSystem;
using Opsive.UltimateCharacterController.Traits;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionMovePatrol : AIAction
    {
        
        
        private PunNavMeshAgentMovement _navMeshAgent;
        private PatrolPoint[] _patrolPoints;
        private PatrolPoint _currentPoint;
        private Vector3 _destinationPoint;
        /// <summary>
        /// Cleared while the next point is being chosen, so the arrival check cannot start a second
        /// coroutine.
        /// </summary>
        private bool _canMove;
        
        private UltimateCharacterLocomotion _character;
        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;
            _navMeshAgent = _character.GetAbility<PunNavMeshAgentMovement>();
            _patrolPoints = SceneSingleton<AIMovePointManager>.Instance.PatrolPoints;
            base.Initialization();
        }

        public override void PerformAction()
        {
            // Nothing happens while the nav mesh movement ability is disabled.
            if (_character == null || !_navMeshAgent.Enabled)
            {
                return;
            }
            
            if (_currentPoint == null || (_canMove && _navMeshAgent.NearPoint(_destinationPoint, 1f)))
            {
                _canMove = false;
                _navMeshAgent.StopMovement();
                StartCoroutine(GetNextPoint());
            }
        }

        private IEnumerator GetNextPoint()
        {
            // The first pick runs at once; later picks pause 0.2 to 0.6 seconds at the reached
            // point.
            if (_currentPoint != null)
            {
                yield return new WaitForSeconds(Random.Range(0.2f,0.6f));
            }

            // The state may have been left during the pause; in that case no point is claimed.
            if (!ActionInProgress)
            {
                yield break;
            }
            PatrolPoint[] freePoints = SceneSingleton<AIMovePointManager>.Instance.GetFreePoints();
            // When every point is busy, any point other than the current one is used so the bot
            // still moves. If no point is held yet, all points qualify.
            if (!freePoints.Any())
            {
                freePoints =
                    _currentPoint != null ? 
                        _patrolPoints.Where(x => x != _currentPoint).ToArray() : _patrolPoints;
            }

            // The old point is released before the new one is marked, so a bot holds one point at
            // a time.
            ReleaseCurrentPoint();
            _currentPoint = freePoints.Random();
            _currentPoint.IsBusy = true;
            
            _destinationPoint = _currentPoint.GetPointInsideCircle();
            // If no nav mesh point lies within 1 unit, the destination is not sent and the current
            // position is used instead, so another point is picked after the next pause.
            if (_navMeshAgent.TryGetNavMeshPoint(_destinationPoint, out var navMeshPoint, 1f))
            {
                _destinationPoint = navMeshPoint;
                _navMeshAgent.SetDestination(_destinationPoint);
            }
            else
            {
                _destinationPoint = _character.transform.position;
            }
            _canMove = true;
        }

        private void ReleaseCurrentPoint()
        {
            if (_currentPoint != null)
            {
                _currentPoint.IsBusy = false;
            }
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            ReleaseCurrentPoint();
            _currentPoint = null;
            _canMove = true;
        }

        public override void OnExitState()
        {
            base.OnExitState();
            // Releases the point without clearing _currentPoint; OnEnterState clears it on the
            // next entry.
            ReleaseCurrentPoint();
        }
    }

}
