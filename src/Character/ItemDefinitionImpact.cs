using System;
using ElteVan.Mimicry.Vibration;
using Opsive.Shared.Inventory;

namespace ElteVan.Mimicry.Character
{
    /// <summary>
    /// The vibration a weapon gives when it is used.
    /// </summary>
    [Serializable]
    public class ItemDefinitionImpact
    {
        public ItemDefinitionBase ItemDefinition;
        public VibrationImpact VibrationImpact;
    }
}
