/*
 * Moves a bot away from its target by sending it to flee points on the side away from the target.
 * Initialization caches the locomotion, its nav mesh movement ability and the scene's flee points,
 * and OnEnterState clears the chosen point and the timer. PerformAction runs at most once per
 * second. It picks a new point when none is set, when the current one is reached, or when the bot
 * is facing back toward the target, and sends that point as the nav mesh destination.
 */
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using UnityEngine;
using ElteVan.Mimicry.AI;
using ElteVan.Mimicry.Utility;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionFleeFromMonster : AIAction
    {
        
        private UltimateCharacterLocomotion _character;
        private PunNavMeshAgentMovement _navMeshAgent;

        private PatrolPoint[] _fleePoints;
        private PatrolPoint _currentPoint;
        private float _lastPointTime;
        /// <summary>
        /// Seconds that must pass after a point is chosen before another can be chosen.
        /// </summary>
        private float _searchDelay = 1;

        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;
            _navMeshAgent = _character.GetAbility<PunNavMeshAgentMovement>();
            _fleePoints = SceneSingleton<AIMovePointManager>.Instance.FleePoints;
            base.Initialization();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            _currentPoint = null;
            _lastPointTime = 0f;
        }

        public override void PerformAction()
        {
            if (!_brain.HasTarget())
            {
                return;
            }

            // Throttle: with _lastPointTime at 10 and _searchDelay at 1, nothing happens until
            // Time.time reaches 11.
            if (_lastPointTime + _searchDelay > Time.time)
            {
                return;
            }

            // GetTargetDirection points from the target to the bot. A dot product below -0.5 means
            // the bot's forward is more than 120 degrees from that away direction, so it is
            // heading back toward the target.
            if (_currentPoint == null || _navMeshAgent.NearPoint(_currentPoint.Position, 1f) 
                                      || Vector3.Dot(_character.transform.forward, GetTargetDirection()) < -0.5f)
            {
                _currentPoint = GetFleePoint();
                _navMeshAgent.SetDestination(_currentPoint.Position);
                _lastPointTime = Time.time;
            }
            
        }

        private Vector3 GetTargetDirection()
        {
            // Unit vector from the target to the bot; moving along it increases the distance
            // between them.
            return (_character.transform.position - _brain.Target.Position).normalized;
        }

        /// <summary>
        /// Returns the flee point, other than the current one, whose horizontal direction from the
        /// bot best matches the away direction. Returns null if no such point scores above -1.
        /// </summary>
        private PatrolPoint GetFleePoint()
        {
            Vector3 targetDirection = GetTargetDirection();
            float minAngle = -1f;
            PatrolPoint freePoint = null;

            for (var i = 0; i < _fleePoints.Length; i++)
            {
                var patrolPoint = _fleePoints[i];
                if (patrolPoint == _currentPoint)
                {
                    continue;
                }

                Vector3 currentPosition = _character.transform.position;
                // The point's height is replaced by the bot's, so only the horizontal direction
                // counts.
                Vector3 pointDirection =
                    (new Vector3(patrolPoint.Position.x, currentPosition.y, patrolPoint.Position.z) - currentPosition)
                        .normalized;
                float angle = Vector3.Dot(pointDirection, targetDirection);
                // minAngle holds the best dot product so far, starting at -1. A point straight
                // away scores 1, one off to the side scores 0, and an exactly opposite point never
                // beats the start value.
                if (angle > minAngle)
                {
                    minAngle = angle;
                    freePoint = patrolPoint;
                }
            }

            return freePoint;
        }
    }
}
