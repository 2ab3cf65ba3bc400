/*
 * Keeps a bot circling its target at short range. It picks a new nearby spot at most every two
 * seconds, or sooner once the last spot is reached. Each spot lies 3 to 5 units from the target,
 * or 1.5 units when the target is stunned and the active weapon is the configured flamethrower.
 * The spot is rotated up to 80 degrees either side of the line from the target to the bot. It is
 * used only if it lies on the nav mesh and a path reaches it.
 */
using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using Opsive.UltimateCharacterController.Game;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionMoveAttack : AIAction
    {
        [SerializeField] private ItemDefinitionBase flamethrower;
        
        private UltimateCharacterLocomotion _character;
        private PunNavMeshAgentMovement _navMeshAgent;
        private ItemController _itemController;
        private Vector3 _destinationPoint;
        private float _lastTimePoint;
        
        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;
            _itemController = _brain.Owner.ItemController;
            _navMeshAgent = _character.GetAbility<PunNavMeshAgentMovement>();
            base.Initialization();
        }
        
        public override void PerformAction()
        {
            if (!_brain.HasTarget())
            {
                return;
            }
            
            // Zero marks an unset or reached spot; otherwise a fresh spot is forced once 2 seconds
            // have passed.
            if (_destinationPoint == Vector3.zero || _lastTimePoint + 2f < Time.time)
            {
                float distance = Random.Range(3f, 5f);
                if (_brain.Target.IsStunned())
                {
                    if (_itemController.GetActiveWeapon().ItemDefinition == flamethrower)
                    {
                        distance = 1.5f;
                    }
                }

                Quaternion angle = GetAngle();
                Vector3 direction = _character.transform.position - _brain.Target.Position;
                // Example: with the bot due east of the target, a distance of 3 and an angle of 30
                // degrees, the spot is 3 units from the target, turned 30 degrees around from
                // east.
                Vector3 direction2 = angle * direction.normalized * distance;
                Vector3 position = _brain.Target.Position + direction2;
                // If the nav mesh sample or the path check fails, nothing changes and the attempt
                // repeats on the next tick.
                if (_navMeshAgent.TryGetNavMeshPoint(position, out var point, 1f) 
                 && _navMeshAgent.HasPathConnecting(point))
                {
                    _destinationPoint = point;
                    _navMeshAgent.SetDestination(_destinationPoint);
                    _lastTimePoint = Time.time;
                }
            }
            else if (_navMeshAgent.NearPoint(_destinationPoint, 0.5f))
            {
                _destinationPoint = Vector3.zero;
            }
        }

        private Quaternion GetAngle()
        {
            int minAngle = 0;
            int maxAngle = 80;
            // The integer overload of Random.Range excludes its upper bound, so the angle is -80
            // to -1 or 0 to 79 degrees about the vertical axis, with each side equally likely.
            return Quaternion.AngleAxis(Random.Range(0,2) == 0 ? Random.Range(-maxAngle, -minAngle) : Random.Range(minAngle, maxAngle), Vector3.up);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            _destinationPoint = Vector3.zero;
            _lastTimePoint = 0f;
        }
    }
}
