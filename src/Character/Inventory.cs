/*
 * Extends the Opsive inventory so that, in deathmatch, an extra loadout is picked up on top of the
 * base default loadout.
 */
using ElteVan.Mimicry.Game.Modes;
using Opsive.UltimateCharacterController.Inventory;
using Opsive.UltimateCharacterController.Items;
using UnityEngine;
using UnityEngine.Serialization;

namespace ElteVan.Mimicry.Character
{
    public class Inventory : Opsive.UltimateCharacterController.Inventory.Inventory
    {
        [Tooltip("Items to load when the Inventory is initially created or on a character respawn.")]
        [FormerlySerializedAs("m_ItemTypeCount")]
        [SerializeField] protected ItemDefinitionAmount[] m_DefaultLoadoutDeathmatch;

        public override void LoadDefaultLoadout()
        {
            base.LoadDefaultLoadout();

            // The deathmatch items are added only after the base loadout. A null array is skipped,
            // and each entry is picked up with its identifier and amount, passing 0, true and true
            // as the remaining Pickup arguments.
            if (GameModeObjectsManager.IsDeathmatch)
                if (m_DefaultLoadoutDeathmatch != null)
                    for (int i = 0; i < m_DefaultLoadoutDeathmatch.Length; ++i)
                        Pickup(m_DefaultLoadoutDeathmatch[i].ItemIdentifier, m_DefaultLoadoutDeathmatch[i].Amount, 0, true, true);
        }
    }
}
