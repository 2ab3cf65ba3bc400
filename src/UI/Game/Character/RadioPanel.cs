/*
 * Shows or hides a radio icon, its backing and a message together as RadioStateChanged events
 * report the radio on or off. It starts hidden and toggles only the components' enabled flags. The
 * GameObject stays active and keeps listening until destroyed.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Character
{
    public class RadioPanel : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI message;
        [SerializeField] private Image iconBack;
        
        private ISubscription subscription;

        private void Awake()
        {
            subscription = EventBus.Subscribe<RadioStateChanged>(a => ToggleVisible(a.active));
            ToggleVisible(false);
        }

        private void ToggleVisible(bool visible)
        {
            icon.enabled = visible;
            message.enabled = visible;
            iconBack.enabled = visible;
        }

        private void OnDestroy()
        {
            subscription.Unsubscribe();
        }
    }
}
