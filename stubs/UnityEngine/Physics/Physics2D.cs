// Stand-in for the engine's 2D physics (plain stand-in: components keep their values; queries find
// nothing and nothing collides).
namespace UnityEngine
{
    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point) => System.Array.Empty<Collider2D>();
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public bool OverlapPoint(Vector2 point) => false;

        public bool IsTouching(Collider2D collider) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { Vector2.zero, Vector2.zero };
        public float edgeRadius { get; set; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public Vector2 linearVelocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        public RigidbodyType2D bodyType { get; set; }
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void MovePosition(Vector2 value) => transform.position = value;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }
}
