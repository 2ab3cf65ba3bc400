/*
 * Pushes the locally owned character sideways out of colliders that it penetrates. Each frame it
 * gathers colliders on the chosen layers inside a sphere slightly larger than its capsule. If any
 * of them is a remote character, it skips the whole check. Otherwise Physics.ComputePenetration
 * gives each push direction, and the pushes are spaced at least forceDelay seconds apart.
 */
using System.Linq;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Game;
using UnityEngine;

namespace ElteVan.Mimicry.Character
{
    [RequireComponent(typeof(CapsuleCollider))]
    public class CapsulePenetration : MonoBehaviour
    {
        [SerializeField] private LayerMask layers;
        [SerializeField] private float forceDelay = 0.1f;
        /// <summary>
        /// Size of the reusable overlap buffer; colliders beyond this count are not returned by the
        /// query.
        /// </summary>
        [SerializeField] private int maxNeighbours = 5;
    
        private UltimateCharacterLocomotion character;
        private global::Photon.Pun.PhotonView photonView;
        private CapsuleCollider thisCollider;
        private Collider[] neighbours;
        private float radius;
        /// <summary>
        /// Time before which no further push may be applied.
        /// </summary>
        private float delay;

        private void Start()
        {
            character = GetComponentInParent<UltimateCharacterLocomotion>();
            photonView = character.GetComponent<global::Photon.Pun.PhotonView>();
            thisCollider = GetComponent<CapsuleCollider>();
            neighbours = new Collider[maxNeighbours];
        }

        private void Update()
        {
            if (!photonView.IsMine) return;
    
            // The sphere is centered on this transform and is 0.1 units wider than the capsule,
            // for example a radius of 0.5 becomes 0.6, so touching neighbours are included.
            radius = thisCollider.radius + 0.1f;
            var numColliders = Physics.OverlapSphereNonAlloc(
                transform.position, radius, neighbours, layers, QueryTriggerInteraction.Ignore);

            if (neighbours.Take(numColliders).Any(x => x && x.gameObject.layer == LayerManager.RemoteCharacter))
            {
                return;
            }

            for (var i = 0; i < numColliders; i++)
            {
                var neighbour = neighbours[i];

                // The query can return this character's own capsule, which would otherwise count
                // as penetrating itself.
                if (neighbour == thisCollider) continue;

                var thisTransform = transform;
            
                Vector3 neighbourPosition = neighbour.gameObject.transform.position;
                Quaternion neighbourRotation = neighbour.gameObject.transform.rotation;

                if (Physics.ComputePenetration(
                        thisCollider, thisTransform.position, thisTransform.rotation,
                        neighbour, neighbourPosition, neighbourRotation,
                        out Vector3 pushDir, out float distance))
                {
                    // After a push, later penetrations are skipped until forceDelay has passed, so
                    // several overlaps in one frame produce one push.
                    if (!(Time.time > delay)) continue;
                
                    delay = Time.time + forceDelay;
                    // The vertical part of the push is dropped, so the character is moved only on
                    // the horizontal plane.
                    character.AddForce(new Vector3(pushDir.x, 0, pushDir.z), 1, true, true);
                }
            }
        }
    }
}
