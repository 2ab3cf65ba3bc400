/*
 * Base for UI pieces that show or hide with the scene's UI state. Awake subscribes UpdateState to
 * StateUIUpdated, so subclasses re-evaluate on every state change. SetVisible adds a local switch
 * that combines with the state and triggers a re-evaluation only when it changes.
 */
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Input.State.Handlers
{
    public abstract class StateUIHandler : MonoBehaviour
    {
        [SerializeField] protected StateUI[] activeStates;

        protected bool Visible = true;

        private readonly Subscriptions subscriptions = new Subscriptions();

        protected abstract void UpdateState();
        
        protected StateUIManager StateUIManager => SceneSingleton<StateUIManager>.Instance;
        
        /// <summary>
        /// Overrides must call base.Awake, or the handler never hears state changes.
        /// </summary>
        protected virtual void Awake()
        {
            subscriptions.Add(EventBus.Subscribe<StateUIUpdated>(UpdateState));
        }

        public void SetVisible(bool visible)
        {
            if (Visible != visible)
            {
                Visible = visible;
                UpdateState();
            }
        }

        protected void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
