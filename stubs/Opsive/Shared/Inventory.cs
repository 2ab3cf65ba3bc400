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

// The game imports these namespaces and uses nothing in them; a namespace needs a type to exist
// across assemblies.
namespace Opsive.Shared.Utility
{
    public static class TypeUtility
    {
    }
}

namespace Opsive.Shared.StateSystem
{
    public class StateBehavior
    {
    }
}

namespace Opsive.UltimateCharacterController.Traits.Damage
{
    public class DamageData
    {
    }
}
