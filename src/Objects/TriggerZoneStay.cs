/*
 * Forwards its collider's OnTriggerStay, which Unity sends on each physics step for every
 * overlapping collider, to a public UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ElteVan.Mimicry.Objects
{
    [RequireComponent(typeof(Collider))]
    public class TriggerZoneStay : MonoBehaviour
    {
        public readonly UnityEvent<Collider> onTriggerStay = new();

        private void OnTriggerStay(Collider other)
        {
            onTriggerStay.Invoke(other);
        }
    }
}
