// Stand-in for UnityEngine.Physics (small working replacement, not a physics engine: a ray hits the nearest
// enabled 3D capsule collider it enters, by plain shape tests; a ray hits a collider on a UI element where it
// crosses the element's rect; the other queries hit nothing).
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hit = Object.FindObjectsOfType<Collider>().FirstOrDefault(c => c.enabled && c.transform is RectTransform rect && Inside(rect.rect, rect.InverseTransformPoint(ray.origin)));
            hitInfo = hit == null ? default : new RaycastHit { point = ray.origin, collider = hit, transform = hit.transform };
            return hit != null || Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        private static bool Inside(Rect rect, Vector3 point) => point.x >= rect.xMin && point.x <= rect.xMax && point.y >= rect.yMin && point.y <= rect.yMax;

        /// <summary>
        /// The nearest collider in the mask whose shape the ray enters (a ray starting inside a shape does not hit it).
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            direction = direction.normalized;
            var best = Mathf.Min(maxDistance, 10000f);
            foreach (var collider in Object.FindObjectsOfType<CapsuleCollider>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0
                    || (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
                {
                    continue;
                }
                var transform = collider.transform;
                var scale = transform.lossyScale;
                var radius = collider.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
                var half = Mathf.Max(0f, collider.height * Mathf.Abs(scale.y) / 2 - radius) * transform.up;
                var centre = transform.TransformPoint(collider.center);
                var distance = Enter(origin, direction, best, centre - half, centre + half, radius);
                if (distance < best)
                {
                    best = distance;
                    hitInfo = new RaycastHit { point = origin + distance * direction, distance = distance, collider = collider, transform = transform };
                }
            }
            return hitInfo.collider != null;
        }

        // Where the ray first comes within radius of the segment a-b (the distance to it is convex along the ray).
        private static float Enter(Vector3 origin, Vector3 direction, float max, Vector3 a, Vector3 b, float radius)
        {
            float Distance(float t)
            {
                var point = origin + t * direction;
                var ab = b - a;
                var along = ab.sqrMagnitude < 1e-9f ? 0f : Mathf.Clamp01(Vector3.Dot(point - a, ab) / ab.sqrMagnitude);
                return (point - (a + along * ab)).magnitude;
            }
            if (Distance(0) <= radius)
            {
                return float.PositiveInfinity;
            }
            float low = 0, high = max;
            for (var i = 0; i < 60; i++)
            {
                var third = (high - low) / 3;
                if (Distance(low + third) < Distance(high - third)) high -= third; else low += third;
            }
            if (Distance(low) > radius)
            {
                return float.PositiveInfinity;
            }
            float near = 0;
            for (var i = 0; i < 40; i++)
            {
                var middle = (near + low) / 2;
                if (Distance(middle) > radius) near = middle; else low = middle;
            }
            return low;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => 0;

        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            return false;
        }
    }
}
