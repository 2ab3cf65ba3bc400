/*
 * Converts the number of "RenderController"-tagged colliders inside the child TriggerZones into
 * rain events. The first entry dispatches RainStarted, and the exit that brings the count back to
 * zero dispatches RainEnded. The subscriptions made in Awake are released in OnDestroy.
 */
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Rain
{
    public class RainActivationZone : MonoBehaviour
    {
        private TriggerZone[] triggerZones;
        /// <summary>
        /// The count is shared by all child zones. Entering zone B before leaving zone A raises it
        /// to 2 and then lowers it to 1, so overlapping zones raise no extra events.
        /// </summary>
        private int characterCount;

        private readonly Subscriptions subscriptions = new();

        private void Awake()
        {
            triggerZones = GetComponentsInChildren<TriggerZone>();
            foreach (TriggerZone triggerZone in triggerZones)
            {
                subscriptions
                    .Add(triggerZone.onTriggerEnter.Subscribe(ZoneTriggerEnter))
                    .Add(triggerZone.onTriggerExit.Subscribe(ZoneTriggerExit));
            }
        }

        private void ZoneTriggerEnter(Collider other)
        {
            if (other.CompareTag("RenderController"))
            {
                ++characterCount;
                if (characterCount == 1)
                {
                    EventBus.Dispatch(new RainStarted());
                }
            }
        }

        private void ZoneTriggerExit(Collider other)
        {
            if (other.CompareTag("RenderController"))
            {
                --characterCount;
                if (characterCount == 0)
                {
                    EventBus.Dispatch(new RainEnded());
                }
            }
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
