/*
 * Animates a RectTransform between its starting layout and an opened layout when
 * InventoryStateSwitched events report the inventory opened or closed. Awake records the starting
 * anchored position and scale as the closed state. Each event stops any running tween and lerps
 * from the current values, so reversing mid-animation continues from wherever the rect is.
 */
using System.Collections;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Inventory
{
    public class InventorySteamSize : MonoBehaviour
    {
        [SerializeField] private Vector2 openedInventoryPosition;
        [SerializeField] private Vector3 openedInventorySize;
        [SerializeField] private float duration;

        private ISubscription subscription;
        private RectTransform rectTransform;
        private Vector2 closedInventoryPosition;
        private Vector3 closedInventorySize;

        private void Awake()
        {
            subscription = EventBus.Subscribe<InventoryStateSwitched>(UpdateSize);
            rectTransform = GetComponent<RectTransform>();

            // The closed layout is whatever the rect has at Awake, so the object must wake in its
            // closed layout.
            closedInventoryPosition = rectTransform.anchoredPosition;
            closedInventorySize = rectTransform.localScale;
        }

        private void OnDestroy()
        {
            subscription.Unsubscribe();
        }

        private void UpdateSize( InventoryStateSwitched args )
        {
            StopAllCoroutines();
            StartCoroutine(UpdateSizeRoutine(args.opened));
        }

        private IEnumerator UpdateSizeRoutine(bool opened)
        {
            float counter = 0.0f;

            Vector3 currentScale = rectTransform.localScale;
            Vector3 finalScale = opened ? openedInventorySize : closedInventorySize;
            Vector2 currentPosition = rectTransform.anchoredPosition;
            Vector2 finalPosition = opened ? openedInventoryPosition : closedInventoryPosition;

            // Each tween lasts the full duration even when it starts partway. For example, closing
            // halfway through opening still takes duration seconds.
            while (counter < duration)
            {
                counter += Time.deltaTime;
                
                rectTransform.localScale = Vector3.Lerp(currentScale, finalScale, counter / duration);
                rectTransform.anchoredPosition = Vector2.Lerp(currentPosition, finalPosition, counter / duration);

                yield return null;
            }
            
            // The final snap covers overshoot on the last frame, and a duration of zero or less,
            // where the loop never runs.
            rectTransform.localScale = finalScale;
            rectTransform.anchoredPosition = finalPosition;
        }
    }
}
