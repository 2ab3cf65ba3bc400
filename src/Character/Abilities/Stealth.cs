/*
 * Makes footstep sounds quieter and shorter-ranged while the character crouches. The ability does
 * not start from input. It listens for Crouch activation events on the character and starts or
 * stops itself to match. Starting applies the crouch volume and maximum distance to every
 * AudioSource on each leg object, and stopping applies the run values. Until the first crouch
 * change, the leg sources keep whatever settings they already had.
 */
using Opsive.Shared.Events;
using Opsive.UltimateCharacterController.Character.Abilities;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Abilities
{
    [DefaultStartType(AbilityStartType.Manual)]
    [DefaultStopType(AbilityStopType.Manual)]
    public class Stealth : Ability
    {
        /// <summary>
        /// Volume and maximum hearing distance for the leg audio sources, one pair for crouching
        /// and one pair for normal movement.
        /// </summary>
        [SerializeField] private float volumeCrouch;
        [SerializeField] private float volumeRun;
        [SerializeField] private float maxDistanceCrouch;
        [SerializeField] private float maxDistanceRun;
        [SerializeField] private GameObject[] legs;
        public override bool IsConcurrent => true;

        public override void Awake()
        {
            base.Awake();
            EventHandler.RegisterEvent<Ability, bool>(m_GameObject, "OnCharacterAbilityActive", OnAbilityActive);
        }

        private void OnAbilityActive(Ability ability, bool activated)
        {
            if (ability is Crouch)
            {
                if (activated)
                {
                    StartAbility();
                }
                else
                {
                    StopAbility();
                }
            }
        }

        /// <summary>
        /// No conditions are applied, so starting depends only on Crouch becoming active.
        /// </summary>
        public override bool CanStartAbility()
        {
            return true;
        }

        protected override void AbilityStarted()
        {
            base.AbilityStarted();

            SetVolume(volumeCrouch, maxDistanceCrouch);
        }

        protected override void AbilityStopped(bool force)
        {
            base.AbilityStopped(force);

            SetVolume(volumeRun, maxDistanceRun);
        }

        /// <summary>
        /// Changes every AudioSource on each leg object, not just the first one.
        /// </summary>
        private void SetVolume(float volume, float maxDistance)
        {
            foreach (var leg in legs)
            {
                foreach (var audioSource in leg.GetComponents<AudioSource>())
                {
                    audioSource.volume = volume;
                    audioSource.maxDistance = maxDistance;
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            EventHandler.UnregisterEvent<Ability, bool>(m_GameObject, "OnCharacterAbilityActive", OnAbilityActive);
        }
    }
}
