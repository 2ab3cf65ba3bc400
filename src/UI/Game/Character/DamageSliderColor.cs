/*
 * Flashes a health fill image to damageColor for showTime seconds when the local player is
 * damaged, then restores the color captured in Awake. A hit during a flash restarts the full
 * interval. Disabling the object resets the color, and destroying it ends the event subscription.
 */
using System.Collections;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Character
{
    public class DamageSliderColor : MonoBehaviour
    {
        [SerializeField] private Image fillImage;
        [SerializeField] private Color damageColor;
        [SerializeField] private float showTime;
        
        private readonly Subscriptions subscriptions = new Subscriptions();
        
        private Color defaultColor;

        private void Awake()
        {
            defaultColor = fillImage.color;

            subscriptions.Add(EventBus.Subscribe<CharacterDamaged>(args =>
            {
                OnDamage(args.player);
            } ));
        }

        private void OnDamage( global::Photon.Realtime.Player player )
        {
            // Coroutines cannot start on an inactive object, and only the local player's damage
            // should flash.
            if (!gameObject.activeInHierarchy || !player.IsLocal)
            {
                return;
            }

            // Restarting instead of stacking means each new hit runs a full showTime from now.
            StopAllCoroutines();
            StartCoroutine(ShowDamageColor());
        }

        private IEnumerator ShowDamageColor()
        {
            fillImage.color = damageColor;

            yield return new WaitForSeconds(showTime);
            
            fillImage.color = defaultColor;
        }

        private void OnDisable()
        {
            // Deactivating the object stops the coroutine before it restores the color, so the
            // color is reset here.
            fillImage.color = defaultColor;
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
