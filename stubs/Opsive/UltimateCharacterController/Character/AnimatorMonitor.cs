// Opsive UCC AnimatorMonitor stand-in — plain stand-in with the one member the character's animation
// clips call: their events name ExecuteEvent and an event, which runs on the character's event handler.
using UnityEngine;

namespace Opsive.UltimateCharacterController.Character
{
    public class AnimatorMonitor : MonoBehaviour
    {
        public void ExecuteEvent(string eventName)
        {
            Shared.Events.EventHandler.ExecuteEvent(GetComponentInParent<UltimateCharacterLocomotion>().gameObject, eventName);
        }
    }
}
