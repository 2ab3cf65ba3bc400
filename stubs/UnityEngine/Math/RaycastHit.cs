// Stand-in for UnityEngine's RaycastHit (plain stand-in: a record of a hit, filled by whoever reports it).
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get; set; }
    }
}
