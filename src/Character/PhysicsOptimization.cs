/*
 * Turns off every collider under root while the character is alive and turns them back on when it
 * dies, restoring the alive state on respawn; in deathmatch nothing is changed. Colliders are
 * collected once in Awake, so colliders added later, or inactive at that time, are not covered.
 */
namespace ElteVan.Mimicry.Character
{
    using ElteVan.Mimicry.Game.Modes;
    using Opsive.Shared.Events;
    using global::Photon.Pun;
    using UnityEngine;

    public class PhysicsOptimization : MonoBehaviourPun
    {
        [SerializeField] private GameObject root;

        private Collider[] colliders;
        private Rigidbody[] rigidbodies;

        private void Awake()
        {
            colliders = root.GetComponentsInChildren<Collider>();
            rigidbodies = root.GetComponentsInChildren<Rigidbody>();
            EventHandler.RegisterEvent<Vector3, Vector3, GameObject>(gameObject, "OnDeath", OnDeath);
            EventHandler.RegisterEvent(gameObject, "OnRespawn", OnRespawn);
        }

        private void Start()
        {
            SetOptimization(true);
        }

        private void OnDeath(Vector3 position, Vector3 force, GameObject attacker)
        {
            SetOptimization(false);
        }

        private void OnRespawn()
        {
            SetOptimization(true);
        }

        private void SetOptimization(bool active)
        {
            if (GameModeObjectsManager.IsDeathmatch)
            {
                return;
            }
            // The flag is inverted: active optimization means colliders off, so Start and
            // OnRespawn disable them and OnDeath enables them.
            ToggleColliders(!active);
        }

        private void ToggleColliders(bool active)
        {
            foreach (var collider in colliders)
            {
                collider.enabled = active;
            }
        }

        private void ToggleRigidbodies(bool active)
        {
            foreach (var rigid in rigidbodies)
            {
                rigid.detectCollisions = active;
            }
        }

        private void OnDestroy()
        {
            EventHandler.UnregisterEvent<Vector3, Vector3, GameObject>(gameObject, "OnDeath", OnDeath);
            EventHandler.UnregisterEvent(gameObject, "OnRespawn", OnRespawn);
        }
    }
}
