/*
 * Drags UI objects using the pointer's screen position directly, so TryGetPosition always
 * succeeds.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElteVan.Mimicry.MiniGames
{
    public class UIDragging : BaseDragging
    {
        protected override void OnDragEnding(Vector3 position)
        {
            if (Body != null && PushForce > 0)
            {
                // Positions are in screen pixels, so the gap is divided by 100 before it is
                // clamped. A 50-pixel gap gives half of PushForce, and 100 pixels or more gives
                // the full force.
                var direction = (TargetPosition - Target.transform.position) / 100.0f;
                Body.linearVelocity = (direction.magnitude > 1 ? direction.normalized : direction) * PushForce;
            }
        }

        protected override bool TryGetPosition(PointerEventData eventData, out Vector3 position)
        {
            position = eventData.position;
            return true;
        }
    }
}
