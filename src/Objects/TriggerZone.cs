/*
 * Forwards its collider's trigger enter and exit messages to public UnityEvents. Other components
 * can then react to this zone without a collider of their own.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ElteVan.Mimicry.Objects
{
    [RequireComponent(typeof(Collider))]
    public class TriggerZone : MonoBehaviour
    {
        /// <summary>
        /// Readonly: listeners are added at runtime, but the event object itself can't be replaced.
        /// </summary>
        public readonly UnityEvent<Collider> onTriggerEnter = new();

        public readonly UnityEvent<Collider> onTriggerExit = new();

        private void OnTriggerEnter(Collider other)
        {
            onTriggerEnter.Invoke(other);
        }

        private void OnTriggerExit(Collider other)
        {
            onTriggerExit.Invoke(other);
        }
    }
}
