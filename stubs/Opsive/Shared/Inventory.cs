// Opsive.Shared.Inventory stand-in — plain stand-in: an item definition is its own identifier (plus the imported, otherwise unused Shared namespaces).
using UnityEngine;

namespace Opsive.Shared.Inventory
{
    public interface IItemIdentifier
    {
        ItemDefinitionBase GetItemDefinition();
    }

    public class ItemDefinitionBase : ScriptableObject, IItemIdentifier
    {
        public ItemDefinitionBase GetItemDefinition() => this;

        public IItemIdentifier CreateItemIdentifier() => this;
    }
}

namespace Opsive.Shared.Utility
{
}

namespace Opsive.Shared.StateSystem
{
}
