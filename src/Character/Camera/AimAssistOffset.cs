/*
 * Swaps the aim-assist offset inherited from the base class while a crouch or stunning ability is
 * active, and restores the value captured at startup when that ability ends. It listens to the
 * character's "OnCharacterAbilityActive" event from Awake until OnDestroy.
 */
using ElteVan.Mimicry.Character.Abilities;
using Opsive.Shared.Events;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Camera;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Camera
{
    public class AimAssistOffset : Opsive.UltimateCharacterController.Camera.AimAssistOffset
    {
        [SerializeField] 
        protected Vector3 m_CrouchOffset;
        [SerializeField]
        protected Vector3 m_StunningOffset;
        
        private Vector3 defaultOffset;

        private void Awake()
        {
            // This is read before any ability event arrives, so ending an ability returns to the
            // serialized value and not to a crouch or stun offset.
            defaultOffset = m_Offset;
            
            EventHandler.RegisterEvent<Ability, bool>(gameObject, "OnCharacterAbilityActive", OnAbilityActive);
        }

        /// <summary>
        /// Other abilities leave the offset unchanged. Ending a crouch while still stunned resets
        /// to the default, not to the stun offset.
        /// </summary>
        private void OnAbilityActive(Ability ability, bool activated)
        {
            if (ability is ElteVan.Mimicry.Character.Abilities.Crouch)
            {
                m_Offset = activated ? m_CrouchOffset : defaultOffset;
            }
            else if (ability is Stunning)
            {
                m_Offset = activated ? m_StunningOffset : defaultOffset;
            }
        }

        private void OnDestroy()
        {
            EventHandler.UnregisterEvent<Ability, bool>(gameObject, "OnCharacterAbilityActive", OnAbilityActive);
        }
    }
}
