/*
 * Reads and sets the enabled flag on components that have one. It dispatches on the runtime type
 * because Unity's Component base class has no enabled property.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class ComponentExtension
    {
        public static bool IsEnabled(this Component component)
        {
            switch (component) {
                case Behaviour behaviour:
                    return behaviour.enabled;
                case Collider collider:
                    return collider.enabled;
                // Only Behaviour and Collider instances are handled. Any other component throws,
                // and so does null, because no type pattern matches it and it falls to this
                // default.
                default: throw new NotImplementedException($"Component {component} isn't supported");
            }
        }

        public static void SetEnabled(this Component component, bool value)
        {
            switch (component) {
                case Behaviour behaviour:
                    behaviour.enabled = value;
                    return;
                case Collider collider:
                    collider.enabled = value;
                    return;
                default: throw new NotImplementedException($"Component {component} isn't supported");
            }
        }
    }
}
