/*
 * One inventory slot that holds at most one instantiated copy of an item template as its child and
 * shows that item's count in a text field. The controller fills and empties it through AddItem,
 * Clear and Count, and IsBusy simply means an item is present. On standalone, a usable cell that
 * holds an item also polls its input action every frame. When that action is pressed while the
 * quick commands menu is hidden, the cell starts the matching ability on the local character.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.UI.Game.QuickCommands;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;

namespace ElteVan.Mimicry.UI.Game.Inventory
{
    public class InventoryCell : MonoBehaviour
    {
        /// <summary>
        /// Marks the cell as a slot for usable items; the controller only places items into cells
        /// whose flag matches the item's own Usable flag.
        /// </summary>
        [SerializeField]
        private bool usable;
        [SerializeField]
        private Text countText;
        /// <summary>
        /// Input action name polled in Update; only consulted for usable, busy cells.
        /// </summary>
        [SerializeField]
        private string actionName;

        public InventoryItem CurrentItem { get; private set; }

        public bool IsBusy
        {
            get
            {
                return CurrentItem != null;
            }
        }

        public bool Usable
        {
            get
            {
                return usable;
            }
        }

        public string Count
        {
            set
            {
                countText.text = value;
            }
        }

        public void AddItem(InventoryItem item)
        {
            // Clearing first means the cell never holds two item copies; the children are
            // collected before Instantiate, so the new copy is not among those destroyed.
            Clear();
            CurrentItem = Instantiate(item, transform);
        }

        public void Clear()
        {
            CurrentItem = null;
            Count = string.Empty;

            // Destroys every item object under the cell, not only the one referenced by
            // CurrentItem.
            GetComponentsInChildren<InventoryItem>().ForEach(x => Destroy(x.gameObject));
        }

        private void Update()
        {
            if (Singleton<GameManager>.Instance.Platform == Platform.Standalone &&
                Usable &&
                IsBusy &&
                !QuickCommandsController.IsVisible &&
                RewiredController.GetButtonDown(actionName))
            {
                var localCharacter = SceneSingleton<SpawnManager>.Instance.GetLocalCharacter();

                if (localCharacter == null)
                {
                    return;
                }

                // Only these two ability names do anything; any other item in a usable cell
                // ignores the key press.
                switch (CurrentItem.AbilityName)
                {
                    case "UseAidKit":
                        localCharacter.CharacterLocomotion.GetAbility<UseAidKit>().StartAbility();
                        break;
                    case "UseEnergyDrink":
                        localCharacter.CharacterLocomotion.GetAbility<UseEnergyDrink>().StartAbility();
                        break;
                }
            }
        }
    }
}
