/*
 * A door lock panel that shows a countdown number with a tick sound and switches its display
 * material between the open and closed looks.
 */
using TMPro;
using UnityEngine;
using Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Traits;
using ElteVan.Mimicry.Utility.Extensions;
using Opsive.UltimateCharacterController.Traits;

namespace ElteVan.Mimicry.Objects.Doors
{
    [RequireComponent(typeof(PunInteractableMonitor))]
    public class DoorLockPanel : Interactable
    {
        [SerializeField]
        private MaterialSetter displaySetter;
        [SerializeField]
        private Material openMaterial;
        [SerializeField]
        private Material closeMaterial;
        [SerializeField] 
        private TMP_Text timerText;
        [SerializeField]
        private AudioSource timerSound;

        public void SetTimerText(int value)
        {
            // Zero or a negative value clears the text and plays no tick. A positive value also
            // plays a tick when a sound is assigned and this object is itself active.
            timerText.text = value > 0 ? value.ToString() : "";
            if (timerSound && gameObject.activeSelf && value > 0)
            {
                timerSound.Play();
            }
        }
        
        public void SetTimerMaterial(bool opened)
        {
            // opened picks openMaterial and otherwise closeMaterial, and the choice is applied
            // through displaySetter.
            var material = opened ? openMaterial : closeMaterial;
            displaySetter.SetMaterial(material);
        }
    }
}
