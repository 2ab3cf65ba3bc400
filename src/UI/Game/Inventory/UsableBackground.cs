/*
 * Shows a fill indicator on an inventory cell when the item in that cell is used.
 * ItemDefinitionUsed events are matched against the definition of the cell's current item. On a
 * match, the device vibrates lightly. The image then fills from 0 to 1 in the event's color over
 * the event's delay and is cleared.
 */
using System.Collections;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Inventory
{
    public class UsableBackground : MonoBehaviour
    {
        [SerializeField] private InventoryCell inventoryCell;
        
        private readonly Subscriptions subscriptions = new Subscriptions();
        private Image image;

        private void Awake()
        {
            image = GetComponent<Image>();
            // Starts empty, so nothing shows before the first use.
            image.fillAmount = 0;

            subscriptions.Add(EventBus.Subscribe<ItemDefinitionUsed>(OnItemUsed));
        }
        
        private void OnItemUsed(ItemDefinitionUsed args)
        {
            if (inventoryCell.CurrentItem != null && inventoryCell.CurrentItem.ItemDefinition == args.itemDefinition)
            {
                PlayVibration();
                StartCoroutine(ShowIndicator(args.indicatorColor, args.delay));
            }
        }

        private void PlayVibration()
        {
            Singleton<GameManager>.Instance.VibrationManager.PlayLightVibration();
        }

        private IEnumerator ShowIndicator(Color color, float duration)
        {
            float counter = 0.0f;
            image.color = color;
            
            // Emptying the cell ends the fill early. For example, a delay of 2 at halfway shows
            // fillAmount 0.5.
            while (counter < duration && inventoryCell.CurrentItem)
            {
                image.fillAmount = counter / duration;

                counter += Time.deltaTime;
                
                yield return null;
            }
            
            image.fillAmount = 0;
        }

        private void OnDisable()
        {
            // Deactivating the object stops its coroutines, so the fill is cleared here rather
            // than after the loop.
            image.fillAmount = 0;
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
