/*
 * Keeps a bot heading for its brain's current target. Each PerformAction call sets the nav agent's
 * destination to the target's latest position, so a moving target is followed, and the call does
 * nothing while there is no target.
 */
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Actions.Deathmatch
{
    public class AIActionMoveToTarget : AIAction
    {
        private UltimateCharacterLocomotion _character;
        private PunNavMeshAgentMovement _navMeshAgent;

        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;
            _navMeshAgent = _character.GetAbility<PunNavMeshAgentMovement>();
            
            base.Initialization();
        }

        public override void PerformAction()
        {
            if (!_brain.HasTarget())
            {
                return;
            }
            
            _navMeshAgent.SetDestination(_brain.Target.Position);
        }
    }
}
