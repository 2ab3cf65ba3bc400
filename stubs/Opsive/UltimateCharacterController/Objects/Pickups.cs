// Opsive UCC item pickups and PUN add-on components stand-in — plain stand-in: a pickup hands its item amounts to an inventory.
using Opsive.Shared.Events;
using Opsive.UltimateCharacterController.Inventory;
using Opsive.UltimateCharacterController.Objects.CharacterAssist;
using UnityEngine;

namespace Opsive.UltimateCharacterController.Objects.CharacterAssist
{
    public class ItemPickupBase : MonoBehaviour
    {
        [SerializeField] protected ItemDefinitionAmount[] m_ItemDefinitionAmounts = new ItemDefinitionAmount[0];

        public ItemDefinitionAmount[] GetItemDefinitionAmounts() => m_ItemDefinitionAmounts;

        public void SetItemDefinitionAmounts(ItemDefinitionAmount[] itemDefinitionAmounts)
        {
            m_ItemDefinitionAmounts = itemDefinitionAmounts ?? new ItemDefinitionAmount[0];
        }

        /// <summary>
        /// The body is empty in this stub, so forceInitialization has no effect, while the
        /// library's version sets the pickup up.
        /// </summary>
        public void Initialize(bool forceInitialization)
        {
        }

        public void DoItemPickup(GameObject character, InventoryBase inventory, int slotID, bool immediatePickup, bool forceEquip)
        {
            EventHandler.ExecuteEvent(character, "OnItemPickupStartPickup");
            foreach (var itemAmount in m_ItemDefinitionAmounts)
            {
                inventory.Pickup(itemAmount.ItemIdentifier, itemAmount.Amount, slotID, immediatePickup, forceEquip);
            }
            EventHandler.ExecuteEvent(character, "OnItemPickupStopPickup");
            // A picked-up object disappears until its respawner brings it back.
            gameObject.SetActive(false);
        }
    }

    public class ItemPickup : ItemPickupBase
    {
    }
}

namespace Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Objects
{
    public class PunItemPickup : ItemPickup
    {
    }
}

namespace Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Traits
{
    public class PunInteractableMonitor : MonoBehaviour
    {
    }
}

namespace Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Character
{
    public class PunCharacter : MonoBehaviour
    {
    }
}
