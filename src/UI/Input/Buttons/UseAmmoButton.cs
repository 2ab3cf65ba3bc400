/*
 * Displays, every frame, how many of one inventory item the local character holds. The character
 * is fetched lazily from the spawn manager and fetched again when the cached one is missing or its
 * GameObject was destroyed. Until a character exists, the text is left unchanged.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using Opsive.Shared.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Input.Buttons
{
    public class UseAmmoButton : MonoBehaviour
    {
        [SerializeField] private Text countText;
        [SerializeField] private ItemDefinitionBase itemDefinition;
        
        private SpawnedCharacter localCharacter;

        private SpawnedCharacter LocalCharacter
        {
            get
            {
                if (localCharacter == null || localCharacter.GameObject == null)
                {
                    localCharacter = SceneSingleton<SpawnManager>.Instance.GetLocalCharacter();
                }

                return localCharacter;
            }
        }

        private void Update()
        {
            if (LocalCharacter == null)
            {
                return;
            }
            
            countText.text = localCharacter.ItemController.GetItemIdentifierAmount(itemDefinition).ToString();
        }
    }
}
