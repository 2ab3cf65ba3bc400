/*
 * Keeps the first instance of T to wake as Instance and carries it across scene loads; any later
 * copy destroys its own GameObject. Subclasses that override Awake must call base.Awake.
 */
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Utility
{
    public class Singleton<T> : MonoBehaviourPunCallbacks where T : Component
    {
        public static T Instance { get; private set; }

        public virtual void Awake()
        {
            if (Instance == null)
            {
                Instance = this as T;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
