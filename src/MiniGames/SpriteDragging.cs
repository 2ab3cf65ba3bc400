/*
 * Turns a pointer event into a world point by casting a 3D physics ray from the pressing camera
 * through the screen position. The drag then follows the hit point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElteVan.Mimicry.MiniGames
{
    public class SpriteDragging : BaseDragging
    {
        protected override bool TryGetPosition(PointerEventData eventData, out Vector3 position)
        {
            // Without a pressing camera no ray can be built, so the position is zero and
            // BaseDragging ignores the event.
            if (eventData.pressEventCamera != null)
            {
                var isSuccess = Physics.Raycast(eventData.pressEventCamera.ScreenPointToRay(eventData.position), out var raycastHit);
                position = raycastHit.point;
                return isSuccess;
            }

            position = Vector3.zero;
            return false;
        }
    }
}
