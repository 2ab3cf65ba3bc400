// Stand-in for UnityEngine.Physics (small working replacement, not a physics engine: a ray hits the nearest
// enabled 3D capsule collider it enters, by plain shape tests; a ray hits a collider on a UI element where it
// crosses the element's rect; the other queries hit nothing. At the end of each frame, once a Rigidbody
// exists, overlapping bounds send OnTriggerEnter/OnTriggerStay/OnTriggerExit as the engine does: a trigger
// involved, a Rigidbody on at least one side and not the same one on both; a collider disabled, deactivated
// or destroyed leaves without OnTriggerExit).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        private static HashSet<(Collider, Collider)> touching = new();
        private static bool hooked;

        internal static void Hook()
        {
            if (!hooked)
            {
                hooked = true;
                FrameLoop.FrameEnded += SendTriggers;
            }
        }

        private static void SendTriggers()
        {
            var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).OrderBy(c => c.GetInstanceID())
                .Select(c => (collider: c, body: c.attachedRigidbody, bounds: c.bounds)).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < colliders.Length; i++)
            {
                for (var j = i + 1; j < colliders.Length; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if ((a.collider.isTrigger || b.collider.isTrigger) && (a.body != null || b.body != null) && a.body != b.body && a.bounds.Intersects(b.bounds))
                    {
                        now.Add((a.collider, b.collider));
                    }
                }
            }
            foreach (var (a, b) in now.ToArray())
            {
                Send(a, b, touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p) && Present(p.Item1) && Present(p.Item2)).ToArray())
            {
                Send(a, b, "OnTriggerExit");
            }
            touching = now;
        }

        private static bool Present(Collider collider) => collider != null && collider.enabled && collider.gameObject.activeInHierarchy;

        private static void Send(Collider a, Collider b, string message)
        {
            foreach (var (target, other) in new[] { (a, b), (b, a) })
            {
                foreach (var behaviour in target.GetComponents<MonoBehaviour>().Where(m => target && m.isActiveAndEnabled))
                {
                    FrameLoop.CallMessage(behaviour, message, other);
                }
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hit = Object.FindObjectsOfType<Collider>().FirstOrDefault(c => c.enabled && c.transform is RectTransform rect && Inside(rect.rect, rect.InverseTransformPoint(ray.origin)));
            hitInfo = hit == null ? default : new RaycastHit { point = ray.origin, collider = hit, transform = hit.transform };
            // A collider on a UI element is matched here only by whether the ray's origin lies
            // inside its rect, ignoring the layer mask, distance and trigger setting that Unity
            // applies. The hit point is the origin, the distance is 0, and the first match found
            // wins rather than the nearest.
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
            // Distances are capped at 10000 even when maxDistance is infinite, unlike Unity.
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
                // The capsule's axis is always the object's up axis, where Unity follows the
                // collider's direction setting.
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
