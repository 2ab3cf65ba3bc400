/*
 * Binds a router path to a menu component and switches that menu's GameObject on or off, passing
 * arguments to it when it accepts them. Two routes are equal when they have the same runtime type
 * and path, whatever their destination.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ElteVan.Mimicry.Utility;
using System.Threading.Tasks;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.UI.Routing
{
    public class Route
    {
        private static readonly Logger Logger = Logger.Create<Route>();

        public readonly string path;
        public readonly MonoBehaviour destination;

        public Route(string path, MonoBehaviour destination)
        {
            this.path = path;
            this.destination = destination;
        }

        public async Task SetActive(bool active)
        {
            // The IBeforeActivate hook is awaited only when the component is enabled and its own
            // activeSelf flag would actually change; the GameObject's active state is set in every
            // case.
            if (destination.enabled && destination.gameObject.activeSelf != active)
            {
                if (destination is IBeforeActivate beforeOpen)
                    await beforeOpen.OnBeforeActivateAsync(active);
            }

            destination.gameObject.SetActive(active);
        }

        public void SetArguments(Dictionary<string, object> arguments)
        {
            if (destination is IArgumentsProvider argumentsReceiver)
                argumentsReceiver.Arguments = arguments;
            else if (arguments.Count > 0)
                Logger.Warn("Can't set arguments to", destination.name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != this.GetType())
                return false;
            return Equals((Route)obj);
        }

        protected bool Equals(Route other)
        {
            return path == other.path;
        }

        public override int GetHashCode()
        {
            // A null path hashes to 0, which keeps GetHashCode consistent with the path-based
            // Equals.
            return path == null ? 0 : path.GetHashCode();
        }

        public override string ToString()
        {
            return $"path: {path}";
        }
    }
}
