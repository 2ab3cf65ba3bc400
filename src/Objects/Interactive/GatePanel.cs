/*
 * Swaps a panel's lamp material between the open and closed material, so the gate can show whether
 * the panels are active.
 */
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Pun;

namespace ElteVan.Mimicry.Objects.Interactive
{
    [RequireComponent(typeof(PhotonView))]
    public class GatePanel : Interactable
    {
        [SerializeField] private MaterialSetter lampSetter;
        [SerializeField] private Material openMaterial;
        [SerializeField] private Material closeMaterial;

        public void SetState(bool state)
        {
            // True selects openMaterial and false selects closeMaterial; Gate passes true on
            // enable and false on disable.
            var material = state ? openMaterial : closeMaterial;
            lampSetter.SetMaterial(material);
        }
    }
}
