// Stand-in for the engine's physics components (plain stand-in: they keep their values; nothing
// collides; a shape's bounds are its axis-aligned box, rotation left out, for Physics' trigger overlaps).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>
        /// Ignores the given position and returns the object's own position. Unity returns the
        /// closest point on the collider, or the position itself when it lies inside.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => transform.position;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var width = 2 * radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
                return new Bounds(transform.TransformPoint(center), new Vector3(width, Mathf.Max(height * Mathf.Abs(scale.y), width), width));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z))));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), 2 * radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)) * Vector3.one);
            }
        }
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public class Rigidbody : Component
    {
        public Rigidbody()
        {
            Physics.Hook();
        }

        /// <summary>
        /// velocity and linearVelocity are two separate stored values here, so setting one leaves
        /// the other unchanged. In Unity they are the same velocity.
        /// </summary>
        public Vector3 velocity { get; set; }
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }
        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void MovePosition(Vector3 value) => transform.position = value;

        public void MoveRotation(Quaternion value) => transform.rotation = value;

        /// <summary>
        /// Has no effect, while Unity adds the force to the body.
        /// </summary>
        public void AddForce(Vector3 force)
        {
        }
    }
}
