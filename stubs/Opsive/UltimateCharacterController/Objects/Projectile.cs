// Opsive UCC Projectile stand-in — plain stand-in: flies straight at the velocity it is fired with; the health of what
// its step's ray hits first on the impact layers takes the damage and the projectile is gone; it is gone after its lifespan too.
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;

namespace Opsive.UltimateCharacterController.Objects
{
    public class Projectile : MonoBehaviour
    {
        [SerializeField] protected float m_Lifespan = 5;

        private Vector3 velocity;
        private float damageAmount;
        private LayerMask impactLayers;
        private GameObject originator;
        private float endTime;

        internal void Initialize(Vector3 velocity, float damageAmount, LayerMask impactLayers, GameObject originator)
        {
            this.velocity = velocity;
            this.damageAmount = damageAmount;
            this.impactLayers = impactLayers;
            this.originator = originator;
            endTime = Time.time + m_Lifespan;
        }

        private void Update()
        {
            var step = velocity * Time.deltaTime;
            if (Physics.Raycast(transform.position, step.normalized, out var hit, step.magnitude, impactLayers, QueryTriggerInteraction.Ignore))
            {
                hit.collider.GetComponentInParent<Health>()?.OnDamage(damageAmount, hit.point, step.normalized, 0, 1, 0, originator, this, hit.collider);
                Destroy(gameObject);
                return;
            }
            transform.position += step;
            if (Time.time >= endTime)
            {
                Destroy(gameObject);
            }
        }
    }
}
