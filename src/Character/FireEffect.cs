/*
 * Sets a character on fire when a flamethrower damages it. Awake subscribes OnDamage to the Opsive
 * OnHealthDamage event. OnDamage checks the attacker's active weapon, starts the burn and records
 * the attacker. The burn routine deals one damage tick halfway through fireDelay, then turns the
 * particles and audio off and clears Attacker. OnDestroy removes the subscription.
 */
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using Opsive.Shared.Events;
using Opsive.Shared.Inventory;
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.Character
{
    public class FireEffect : MonoBehaviour
    {
        /// <summary>
        /// Non-null only while a burn is running and set back to null when the routine ends.
        /// </summary>
        public GameObject Attacker { get; private set; }

        [SerializeField]
        private ParticleSystem[] particleSystems;

        [SerializeField]
        private AudioSource[] fireAudio;

        [SerializeField]
        private ItemDefinitionBase flamethrower;

        [SerializeField]
        private float fireDelay;

        [SerializeField]
        private float fireDamage;

        [SerializeField]
        private float fireDamageDeathmatch;

        [SerializeField]
        private LayerMask enableEffects;

        [SerializeField]
        private LayerMask disableEffects;

        private MimicryHealth health;

        private void Awake()
        {
            health = GetComponent<MimicryHealth>();

            EventHandler.RegisterEvent<float, Vector3, Vector3, GameObject, Collider>(gameObject, "OnHealthDamage", OnDamage);
        }

        private void OnDamage(float amount, Vector3 position, Vector3 force, GameObject attacker, Collider hitCollider)
        {
            // Damage from something that is not a spawned character, or from a character without
            // the flamethrower active, is ignored.
            var character = SpawnManager.Instance.GetCharacter(attacker);

            if (character == null)
                return;

            var weapon = character.ItemController.GetActiveWeapon();

            if (weapon == null || weapon.ItemDefinition != flamethrower)
                return;

            // Stopping any running burn lets a repeated hit restart the timer instead of stacking
            // burns. For example, a second hit 0.8s into a 2s burn cancels the first routine
            // before its tick and starts a fresh 2s burn.
            StopAllCoroutines();
            ToggleFire(true);

            Attacker = attacker;
            StartCoroutine(FireEffectRoutine());
        }

        private IEnumerator FireEffectRoutine()
        {
            yield return new WaitForSeconds(fireDelay / 2);
            // Deathmatch uses its own damage amount for the single tick.
            health.Damage(GameModeObjectsManager.IsDeathmatch ? fireDamageDeathmatch : fireDamage);
            yield return new WaitForSeconds(fireDelay / 2);
            ToggleFire(false);
            Attacker = null;
        }

        private void ToggleFire(bool active)
        {
            foreach (var systems in particleSystems)
            {
                var main = systems.emission;
                main.enabled = active;

                // Each particle object must carry a Light. Its culling mask follows the
                // VisualEffects setting and is reapplied each time the fire toggles.
                systems.GetComponent<Light>().cullingMask = SettingsManager.Instance.VisualEffects ? enableEffects : disableEffects;
            }

            foreach (var audio in fireAudio)
                if (active)
                    audio.Play();
                else
                    audio.Stop();
        }

        private void OnDestroy()
        {
            // Unregisters with the same event name and signature used in Awake, so the handler is
            // not called on a destroyed object.
            EventHandler.UnregisterEvent<float, Vector3, Vector3, GameObject, Collider>(gameObject, "OnHealthDamage", OnDamage);
        }
    }
}
