/*
 * Shows or hides its own GameObject to match the hint-buttons setting, once at Awake and again on
 * every HintButtonsActiveChanged event.
 */
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Input.Buttons
{
    public class SteamHintItem : MonoBehaviour
    {
        private ISubscription subscription;
    
        private void Awake()
        {
            // The subscription lives from Awake to OnDestroy rather than OnEnable to OnDisable, so
            // a hidden item still hears the event and can show itself again.
            subscription = EventBus.Subscribe<HintButtonsActiveChanged>(UpdateActiveItem);
            UpdateActiveItem();
        }

        private void OnDestroy()
        {
            subscription.Unsubscribe();
        }

        private void UpdateActiveItem()
        {
            gameObject.SetActive(SettingsManager.Instance.HintButtonsActive);
        }

    }
}
