/*
 * Drags a physics-driven glass and reports InfectedCell colliders entering or leaving its trigger,
 * but only while it is updating.
 */
using System;
using UnityEngine;


namespace ElteVan.Mimicry.MiniGames
{
    public class SearchingGlass : UIDragging
    {
        [SerializeField] private Transform handle;

        public event Action<InfectedCell> OnCellEnter;
        public event Action<InfectedCell> OnCellExit;

        private void LateUpdate()
        {
            // Runs after the frame's Update calls, so the handle sits on the glass's current
            // position.
            handle.transform.position = transform.position;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (Updating && collision.gameObject.TryGetComponent(out InfectedCell cell))
            {
                OnCellEnter?.Invoke(cell);
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (Updating && collision.gameObject.TryGetComponent(out InfectedCell cell))
            {
                OnCellExit?.Invoke(cell);
            }
        }

        protected override void MoveToDirection()
        {
            // Velocity grows with the distance to the target: with Speed 10 and an offset of (5,
            // 0), the velocity is (50, 0).
            Body.linearVelocity = Speed * (TargetPosition - Target.position + CenterOffset);
        }

        protected override void OnDragBeginning(Vector3 position)
        {
            Body.bodyType = RigidbodyType2D.Dynamic;
        }

        protected override void OnDragEnding(Vector3 position)
        {
            Body.linearVelocity = Vector3.zero;
            // Kinematic with zero velocity after release, so the glass stays where it was dropped.
            Body.bodyType = RigidbodyType2D.Kinematic;
        }
    }
}
