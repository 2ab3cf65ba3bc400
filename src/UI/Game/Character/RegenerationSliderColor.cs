/*
 * Pulses a health fill image toward regenerationColor when the local player's health rises. It
 * compares each CharacterHealthChanged amount with the last one seen. The color fades in over half
 * of showTime and back out over the other half. A new rise restarts the pulse, and disabling
 * resets both the color and the remembered amount.
 */
using System.Collections;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Character
{
    public class RegenerationSliderColor : MonoBehaviour
    {
        [SerializeField] private Image fillImage;
        [SerializeField] private Color regenerationColor;
        [SerializeField] private float showTime;
        
        private readonly Subscriptions subscriptions = new Subscriptions();
        
        private Color defaultColor;
        private float lastAmount;

        private void Awake()
        {
            defaultColor = fillImage.color;

            subscriptions.Add(EventBus.Subscribe<CharacterHealthChanged>(OnHealthChanged));
        }

        private void OnHealthChanged(CharacterHealthChanged args)
        {
            // A null player also fails this pattern, so events without a player are ignored.
            if (!gameObject.activeInHierarchy || args.player is not { IsLocal: true })
            {
                return;
            }

            // A lastAmount of 0 means there is no baseline yet (fresh or after OnDisable), so the
            // first event only records the amount. For example, 40 then 55 pulses, while 55 then
            // 50 does not. A rise from exactly 0 never pulses.
            if (lastAmount > 0 && lastAmount < args.amount)
            {
                StopAllCoroutines();
                StartCoroutine(ShowRegenerationColor());
            }

            lastAmount = args.amount;
        }
        
        private IEnumerator ShowRegenerationColor()
        {
            float counter = 0;
            // For example, showTime 1 gives 0.5 s fading in and 0.5 s fading out.
            float time = showTime / 2;
            
            while (counter < time)
            {
                counter += Time.deltaTime;
                fillImage.color = Color.Lerp(defaultColor, regenerationColor, counter / time);

                yield return null;
            }

            // Snaps to the exact end color, because the last frame's counter rarely lands exactly
            // on time.
            fillImage.color = regenerationColor;
            
            counter = 0;
            while (counter < time)
            {
                counter += Time.deltaTime;
                fillImage.color = Color.Lerp(regenerationColor, defaultColor, counter / time);

                yield return null;
            }
            
            fillImage.color = defaultColor;
        }

        private void OnDisable()
        {
            fillImage.color = defaultColor;
            lastAmount = 0;
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
