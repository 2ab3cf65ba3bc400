/*
 * Immutable ItemDefinitionUsed event carrying the Opsive item definition that was used, a float
 * delay and a Color for an indicator, all fixed at construction.
 */
using ElteVan.Mimicry.Utility.Events;
using Opsive.Shared.Inventory;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Events
{
    public class ItemDefinitionUsed : IEvent
    {
        public readonly ItemDefinitionBase itemDefinition;
        public readonly float delay;
        public readonly Color indicatorColor;
        
        public ItemDefinitionUsed(ItemDefinitionBase itemDefinition, float delay, Color indicatorColor)
        {
            this.itemDefinition = itemDefinition;
            this.delay = delay;
            this.indicatorColor = indicatorColor;
        }
    }
}
