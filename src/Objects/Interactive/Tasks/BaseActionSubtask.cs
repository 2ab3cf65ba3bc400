/*
 * Base for scene props that show an action subtask's state. On enable each prop resets its visuals
 * to Disabled and subscribes to ActionSubtaskStateChanged on the EventBus. On disable it drops all
 * subscriptions.
 */
using ElteVan.Mimicry.Objects.Interactive.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    public abstract class BaseActionSubtask : MonoBehaviour
    {
        protected readonly Subscriptions subscriptions = new Subscriptions();

        protected abstract void SetState(ActionSubtaskState state);

        protected MaterialManager MaterialManager => SceneSingleton<MaterialManager>.Instance;

        protected virtual void OnEnable()
        {
            SetState(ActionSubtaskState.Disabled);
            subscriptions.Add(EventBus.Subscribe<ActionSubtaskStateChanged>(OnActionSubtaskStateChanged));
        }

        protected void OnActionSubtaskStateChanged(ActionSubtaskStateChanged e)
        {
            // Compares GameObjects, so an event for the ActionSubtaskLocation on this same object
            // reaches only this prop; events for other locations are ignored.
            if (e.location.gameObject == gameObject)
                SetState(e.state);
        }

        protected virtual void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
