/*
 * Footstep effects for a model below the character: InitComponents resolves the base-class
 * references from the parent UltimateCharacterLocomotion, and FixedUpdate copies that object's
 * CharacterFootEffects footstep permission before running the base logic.
 */
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Character;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Monsters
{
    public class MonsterFootEffects : CharacterFootEffects
    {
        private CharacterFootEffects characterFootEffects;

        protected override void InitComponents()
        {
            m_CharacterLocomotion = gameObject.GetComponentInParent<UltimateCharacterLocomotion>();
            m_GameObject = m_CharacterLocomotion.GameObject;
            m_Transform = m_CharacterLocomotion.transform;
            m_CharacterLayerManager = m_GameObject.GetCachedComponent<CharacterLayerManager>();
            m_NetworkInfo = m_GameObject.GetCachedComponent<Opsive.UltimateCharacterController.Networking.INetworkInfo>();
            // FixedUpdate reads this every physics step, so the controller's object needs a
            // CharacterFootEffects.
            characterFootEffects = m_CharacterLocomotion.GetComponent<CharacterFootEffects>();
        }

        protected override void FixedUpdate()
        {
            m_CanPlaceFootstep = characterFootEffects.CanPlaceFootstep;
            
            base.FixedUpdate();
        }
    }
}
