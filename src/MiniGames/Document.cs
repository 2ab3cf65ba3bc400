/*
 * A draggable document that keeps track of the DocumentsPlace triggers it overlaps while Updating
 * is on. It steers its body toward the drag target, can be pushed away, and shows its valid mark
 * only when it is initialized as valid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class Document : UIDragging
    {
        [SerializeField] private Collider2D collider;
        [SerializeField] private Image validImage;
        /// <summary>
        /// Places entered and not yet exited. Trigger events that arrive while Updating is off are
        /// ignored, so an exit that happens while not updating leaves the entry in the list.
        /// </summary>
        private List<DocumentsPlace> places = new();

        public Bounds Bounds => collider.bounds;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (Updating && collision.gameObject.TryGetComponent<DocumentsPlace>(out var place))
            {
                places.Add(place);
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (Updating && collision.gameObject.TryGetComponent<DocumentsPlace>(out var place))
            {
                places.Remove(place);
            }
        }

        protected override void MoveToDirection()
        {
            // Velocity is proportional to the remaining gap to TargetPosition plus CenterOffset,
            // so the document slows as it closes in. For example, a gap of (10,0) with Speed 5
            // gives (50,0).
            Body.linearVelocity = Speed * (TargetPosition - Target.position + CenterOffset);
        }

        public void Push(Vector3 direction, float force)
        {
            // Directions longer than one are normalized and shorter ones are kept, so force acts
            // as a cap. Direction (0.5,0) with force 4 gives (2,0), while (3,0) gives (4,0).
            Body.linearVelocity = (direction.magnitude > 1 ? direction.normalized : direction) * force;
        }

        public void Initialize(bool isValid)
        {
            validImage.gameObject.SetActive(isValid);
        }
    }
}
