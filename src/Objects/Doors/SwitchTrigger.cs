/*
 * Opens a Switch while a collider tagged Player or Bot stays inside this trigger, and closes it
 * shortly after no such collider has been reported. OnTriggerStay records the time of the last
 * stay and opens a closed switch. Update closes the switch once more than checkStayDelay seconds
 * have passed without a stay.
 */
using UnityEngine;
using Photon.Pun;

namespace ElteVan.Mimicry.Objects.Doors
{
    [RequireComponent(typeof(Collider))]
    public class SwitchTrigger : MonoBehaviourPun
    {
        [SerializeField]
        private Switch @switch;
        
        /// <summary>
        /// The gap allowed between stay reports before closing. For example, a last stay at 5.00 s
        /// leads to a close on the first frame after 5.10 s.
        /// </summary>
        private float checkStayDelay = 0.1f;
        
        private new Collider collider;
        
        private float lastTriggerStayTime;
        
        private void Awake()
        {
            collider = GetComponent<Collider>();
        }

        private void Update()
        {
            if (@switch.state is SwitchState.CLOSED or SwitchState.CLOSING)
            {
                return;
            }

            // Close is ignored while the switch is OPENING, so this call repeats every frame until
            // the switch is fully open.
            if (Time.time > lastTriggerStayTime + checkStayDelay)
            {
                @switch.Close();
            }
        }

        private void OnTriggerStay(Collider other)
        {
            if (other.CompareTag("Player") || other.CompareTag("Bot"))
            {
                lastTriggerStayTime = Time.time;

                if (@switch.state is SwitchState.OPENED or SwitchState.OPENING)
                { 
                    return;
                }
                
                @switch.Open();
            }
        }

        private void OnEnable()
        {
            collider.enabled = true;
        }

        private void OnDisable()
        {
            collider.enabled = false;
            
            // enabled is false only when this component itself was disabled, not when its
            // GameObject was deactivated, and only in that case is the switch forced closed.
            if (!this.enabled) 
            {
                @switch.CloseForced();
            }
        }
    }
}
