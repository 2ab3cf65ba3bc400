/*
 * A scene marker that AI code can target. It caches its Transform in Awake, carries an IsBusy flag
 * that other code sets, and picks random spots in a flat disc of the configured radius around
 * itself.
 */
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.AI
{
    public class PatrolPoint : MonoBehaviour
    {
        [SerializeField]
        private float radius = 1f;
        [SerializeField]
        private Color gizmoColor;

        private Transform _transform;

        public Vector3 Position => _transform.position;

        public bool IsBusy { get; set; }

        private void Awake()
        {
            _transform = transform;
        }

        public Vector3 GetPointInsideCircle()
        {
            // Scaling the unit-circle sample gives a point within the radius. Its y is used as the
            // world z offset, so the disc lies in X-Z at the marker's height; for example, radius
            // 2 and (0.5, -0.3) give the offset (1, 0, -0.6).
            var point = Random.insideUnitCircle * radius;

            return new Vector3(Position.x + point.x, Position.y, Position.z + point.y);
        }
    }
}
