/*
 * Decides whether the bot can shoot its current deathmatch target. A ray from the bot's eye height
 * toward the target's eye height, limited to attackDistance and layerMask, must first hit a
 * collider tagged Player or Bot.
 */
using Opsive.UltimateCharacterController.Character;

using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions.Deathmatch
{
    public class AIDecisionCanAttackDeathmatch : AIDecision
    {
        [SerializeField]
        private float attackDistance;
        [SerializeField]
        private LayerMask layerMask;

        private UltimateCharacterLocomotion _character;
        private Vector3 _originPosition;
        private Vector3 _direction;

        public override void Initialization()
        {
            _character = _brain.Owner.CharacterLocomotion;

            base.Initialization();
        }

        public override bool Decide()
        {
            if (!_brain.HasTarget())
            {
                return false;
            }

            _originPosition = _character.transform.position + 1.7f * Vector3.up;
            _direction = _brain.Target.Position + 1.7f * Vector3.up - _originPosition;

            if (Physics.Raycast(_originPosition, _direction, out var hit, attackDistance, layerMask, QueryTriggerInteraction.Ignore))
            {
                // Any player or bot counts, not only the target; scenery hit first gives false.
                if (hit.collider.CompareTag("Player") || hit.collider.CompareTag("Bot"))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
