/*
 * Plays the flame particle and briefly lights it each time the holding character consumes ammo. It
 * listens to Opsive's "OnItemUseConsumableItemIdentifier" event on the character. The first event
 * after each enable only records the remaining amount. Later events show the flame when no reload
 * is active and the amount fell below the recorded one. The light's culling mask follows the
 * visual-effects setting. Disabling unregisters the handler and hides the flame.
 */
using System.Collections;
using ElteVan.Mimicry.User.Settings;
using Opsive.Shared.Events;
using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities.Items;
using Opsive.UltimateCharacterController.Items;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Weapons
{
    public class Flamethrower : MonoBehaviour
    {
        [SerializeField] private ParticleSystem flame;

        [SerializeField] private float flameDelay;

        [SerializeField] private LayerMask enableEffects;
        
        [SerializeField] private LayerMask disableEffects;

        private UltimateCharacterLocomotion characterLocomotion;

        private Light flameLight;

        private int clipRemaining;

        private bool firstUse;

        private Reload reload;
        /// <summary>
        /// Fetched from the character on first use and cached.
        /// </summary>
        private Reload Reload => reload
                ?? (reload = characterLocomotion.GetAbility<Reload>());

        private void Awake()
        {
            characterLocomotion = GetComponentInParent<UltimateCharacterLocomotion>();
            flameLight = flame.GetComponent<Light>();
        }

        private void OnEnable()
        {
            firstUse = true;
            EventHandler.RegisterEvent<Item, IItemIdentifier, int>(characterLocomotion.GameObject, "OnItemUseConsumableItemIdentifier", OnUseConsumableItemIdentifier);
        }
        
        private void OnUseConsumableItemIdentifier(Item item, IItemIdentifier itemIdentifier, int amount)
        {
            // The first event after enabling only seeds clipRemaining, so no flame shows.
            if (firstUse)
            {
                firstUse = false;
            }
            else if (!Reload.IsActive && clipRemaining > amount)
            {
                flame.gameObject.SetActive(true);
                // Restarting the coroutine keeps the light on for flameDelay after the latest
                // shot.
                StopAllCoroutines();
                StartCoroutine(ShowFlame());
            }
            
            clipRemaining = amount;
        }

        private IEnumerator ShowFlame()
        {
            flame.Play();
            
            SetActiveLight(true);

            yield return new WaitForSeconds(flameDelay);

            SetActiveLight(false);
        }

        private void SetActiveLight(bool active)
        {
            flameLight.enabled = active;
            // Read on every call, so a settings change applies to the next flash.
            flameLight.cullingMask = SettingsManager.Instance.VisualEffects ? enableEffects : disableEffects;
        }

        private void OnDisable()
        {
            EventHandler.UnregisterEvent<Item, IItemIdentifier, int>(characterLocomotion.GameObject, "OnItemUseConsumableItemIdentifier", OnUseConsumableItemIdentifier);
            flame.gameObject.SetActive(false);
        }
    }
}
