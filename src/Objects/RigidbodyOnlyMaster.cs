/*
 * Lets only the Photon master client simulate this Rigidbody. Every other client makes it
 * kinematic, and the choice is made again whenever the master client changes.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace ElteVan.Mimicry.Objects
{
    [RequireComponent(typeof(Rigidbody))]
    public class RigidbodyOnlyMaster : MonoBehaviourPunCallbacks
    {
        private Rigidbody rb;

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
            
            if (!PhotonNetwork.IsMasterClient)
            {
                rb.isKinematic = true;   
            }
        }

        public override void OnMasterClientSwitched(Player newMasterClient)
        {
            // The new master's copy becomes dynamic and every other copy kinematic.
            rb.isKinematic = !newMasterClient.IsLocal;            
        }
    }
}
