// Opsive.Shared.Game helpers stand-in — plain stand-in: cached component lookups and the object pool over the engine.
using UnityEngine;

namespace Opsive.Shared.Game
{
    public static class GameObjectExtensions
    {
        public static T GetCachedComponent<T>(this GameObject gameObject) => gameObject.GetComponent<T>();

        public static T GetCachedParentComponent<T>(this GameObject gameObject) => gameObject.GetComponentInParent<T>();
    }

    public class ObjectPoolBase : MonoBehaviour
    {
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Object.Instantiate(original, position, rotation);
        }

        public static void Destroy(GameObject instance)
        {
            Object.Destroy(instance);
        }
    }
}
