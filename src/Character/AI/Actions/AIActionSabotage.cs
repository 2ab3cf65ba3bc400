/*
 * Sends a bot to the nearest sabotage deactivation point it can use and interacts with that point
 * on arrival. PerformAction keeps the current point while it still allows interaction. Otherwise
 * it picks a new one through TryGetDisabledPoint, which ranks usable points by nav mesh path
 * length. Arriving within 1 unit of the snapped position stops the bot, interacts and dispatches
 * an analytics event.
 */
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionSabotage : AIAction
    {
        private SabotageDeactivationPoint _currentPoint;
        private UltimateCharacterLocomotion _character;
        private PunNavMeshAgentMovement _navMeshAgent;
        private Vector3 _navMeshPoint;

        public override void Initialization()
        {
            _character = GetComponentInParent<UltimateCharacterLocomotion>();
            _navMeshAgent = _character.GetAbility<PunNavMeshAgentMovement>();
            base.Initialization();
        }
        
        public override void PerformAction()
        {
            // A point that no longer allows interaction is dropped, so the search runs again on
            // each tick until a usable point exists.
            if (_currentPoint == null || !_currentPoint.CanInteract(_character.GameObject))
            {
                _currentPoint = null;
                if (TryGetDisabledPoint(out var point))
                {
                    _currentPoint = point;
                    // Snaps the point's position onto the nav mesh, searching up to 2.5 units
                    // around it.
                    _navMeshAgent.TryGetNavMeshPoint(_currentPoint.transform.position, out _navMeshPoint, 2.5f);
                    _navMeshAgent.SetDestination(_navMeshPoint);
                    // Returning here leaves the arrival check for a later tick.
                    return;
                }
            }

            if (_currentPoint != null && _navMeshAgent.NearPoint(_navMeshPoint, 1f))
            {
                _navMeshAgent.StopMovement();
                _currentPoint.Interact(_character.GameObject);
                EventBus.Dispatch(new UserEvent("bot_action", "disable_sabotage"));
            }
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            _currentPoint = null;
        }

        private bool TryGetDisabledPoint(out SabotageDeactivationPoint point)
        {
            SabotageDeactivationPoint[] points = SceneSingleton<SabotageManager>.Instance.Points;
            // The start value of 9999 means paths of that length or longer are never chosen.
            float minDistance = 9999f;
            point = null;
            
            foreach (SabotageDeactivationPoint sabotagePoint in points)
            {
                // Failed path queries and zero-length results are both skipped.
                if (sabotagePoint.CanInteract(_character.GameObject) 
                && _navMeshAgent.TryGetPathLength(sabotagePoint.transform.position, out var pathLength)
                    && pathLength > 0 && pathLength < minDistance)
                { 
                    minDistance = pathLength;
                    point = sabotagePoint;
                }
            }
            
            return point != null;
        }
    }
}
