/*
 * A draggable plant that records which PlantsPlace triggers it overlaps and exposes its collider
 * bounds and sprite. Dragging and pushing both work by setting the Rigidbody's velocity.
 */
using UnityEngine;
using ElteVan.Mimicry.Utility;
using System.Collections.Generic;

namespace ElteVan.Mimicry.MiniGames
{
    public class Plant : UIDragging
    {
        [SerializeField] private Collider2D collider;
        [SerializeField] private Sprite plantSprite;

        public Sprite PlantSprite => plantSprite;
        public Bounds Bounds => collider.bounds;

        private List<PlantsPlace> places = new List<PlantsPlace>();

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Overlaps are only recorded while the plant is updating.
            if (Updating && collision.gameObject.TryGetComponent<PlantsPlace>(out var place))
            {
                places.Add(place);
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (Updating && collision.gameObject.TryGetComponent<PlantsPlace>(out var place))
            {
                places.Remove(place);
            }
        }

        protected override void MoveToDirection()
        {
            // Velocity grows with the distance to the target. With Speed 5 and an offset of (2,
            // 0), the velocity is (10, 0), so the plant slows as it gets close.
            Body.linearVelocity = Speed * (TargetPosition - Target.position + CenterOffset);
        }

        public void Push(Vector3 direction, float force)
        {
            // Directions longer than 1 are normalized and shorter ones are kept. For example, (3,
            // 4) becomes (0.6, 0.8) before being scaled by force.
            Body.linearVelocity = (direction.magnitude > 1 ? direction.normalized : direction) * force;
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }
    }
}
