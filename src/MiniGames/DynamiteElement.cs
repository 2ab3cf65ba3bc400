/*
 * Draggable dynamite piece that tracks the places whose triggers it currently overlaps and moves
 * through its rigidbody velocity. Overlaps are tracked only while updating is on, so enters and
 * exits during a disabled phase are not recorded.
 */
using ElteVan.Mimicry.Utility.Extensions;
using System.Collections.Generic;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class DynamiteElement : UIDragging
    {
        private List<DynamitePlace> places = new List<DynamitePlace>();

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if(Updating)
                if (collision.gameObject.TryGetComponent<DynamitePlace>(out var place))
                    places.Add(place);
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if(Updating)
                if (collision.gameObject.TryGetComponent<DynamitePlace>(out var place))
                    places.Remove(place);
        }

        protected override void MoveToDirection()
        {
            // Velocity is proportional to the remaining offset, so the piece slows as it nears the
            // drag target.
            Body.linearVelocity = Speed * (TargetPosition - Target.position + CenterOffset);
        }

        public void Push(Vector3 direction, float force)
        {
            // A direction longer than 1 is normalized so force caps the speed, while a shorter
            // vector scales the speed down.
            Body.linearVelocity = (direction.magnitude > 1 ? direction.normalized : direction) * force;
        }

        public bool TryGetNearestPlace(out DynamitePlace place)
        {
            if(places.Count > 0)
            {
                // Of all the overlapped places, this returns the one nearest the piece.
                place = places.GetNearest(transform.position);
                return true;
            }

            place = null;
            return false;
        }
    }
}
