// Stand-in for the engine's 2D physics (working replacement, reduced: box colliders have real
// axis-aligned bounds; at the end of each frame bodies move by their linear velocity and trigger
// overlaps send OnTriggerEnter2D/OnTriggerExit2D; no gravity, no collision response).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new();
        private static bool hooked;

        public static Collider2D[] OverlapPointAll(Vector2 point) => Active().Where(c => c.OverlapPoint(point)).ToArray();

        internal static void Hook()
        {
            if (!hooked)
            {
                hooked = true;
                FrameLoop.FrameEnded += Simulate;
            }
        }

        private static IEnumerable<Collider2D> Active() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled);

        private static void Simulate()
        {
            var bodies = Object.FindObjectsOfType<Rigidbody2D>();
            if (bodies.Length == 0 && touching.Count == 0)
            {
                return;
            }
            foreach (var body in bodies.Where(b => b.bodyType != RigidbodyType2D.Static))
            {
                // Bodies move once per frame by Time.deltaTime, while Unity steps 2D physics on
                // the fixed timestep.
                body.transform.position += (Vector3)(body.linearVelocity * Time.deltaTime);
            }
            var colliders = Active().ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (var i = 0; i < colliders.Length; i++)
            {
                for (var j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    var bodyA = a.attachedRigidbody;
                    var bodyB = b.attachedRigidbody;
                    if ((a.isTrigger || b.isTrigger) && (bodyA != null || bodyB != null) && bodyA != bodyB && Overlap(a.bounds, b.bounds))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToArray())
            {
                Send(a, b, "OnTriggerEnter2D");
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToArray())
            {
                Send(a, b, "OnTriggerExit2D");
            }
            touching = now;
        }

        private static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;

        private static void Send(Collider2D a, Collider2D b, string message)
        {
            if (a == null || b == null)
            {
                return;
            }
            // Only active and enabled behaviours receive the message here. Unity also sends
            // trigger messages to disabled MonoBehaviours.
            foreach (var behaviour in a.GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled))
            {
                FrameLoop.CallMessage(behaviour, message, b);
            }
            foreach (var behaviour in b.GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled))
            {
                FrameLoop.CallMessage(behaviour, message, a);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public bool OverlapPoint(Vector2 point)
        {
            var box = bounds;
            return point.x >= box.min.x && point.x <= box.max.x && point.y >= box.min.y && point.y <= box.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }
    }

    /// <summary>
    /// The points never enter bounds, which stay a zero-size box at the offset, unlike Unity, where
    /// an edge collider's bounds enclose its points.
    /// </summary>
    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { Vector2.zero, Vector2.zero };
    }

    public class Rigidbody2D : Component
    {
        public Rigidbody2D()
        {
            Physics2D.Hook();
        }

        public Vector2 linearVelocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }
}
