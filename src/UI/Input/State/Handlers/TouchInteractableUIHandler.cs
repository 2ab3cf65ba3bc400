/*
 * Makes a touch control visible, interactable and raycast-hit only while the current UI state is
 * one of its active states and it is visible. Its child images are switched on and off to match.
 */
using System.Linq;
using Rewired.ComponentControls;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Input.State.Handlers
{
    [RequireComponent(typeof(TouchInteractable))]
    public class TouchInteractableUIHandler : StateUIHandler
    {
        private TouchInteractable touchInteractable;
        private Image[] images;
        protected override void Awake()
        {
            base.Awake();
            touchInteractable = GetComponent<TouchInteractable>();
            images = GetComponentsInChildren<Image>();
        }

        protected override void UpdateState()
        {
            // Returns early when Awake has not cached the components yet.
            if (touchInteractable == null || images == null)
            {
                return;
            }

            var active = activeStates.Contains(StateUIManager.CurrentState) && Visible;
            touchInteractable.visible = active;
            touchInteractable.interactable = active;
            touchInteractable.image.raycastTarget = active;

            // Starts at 1 because GetComponentsInChildren lists this object's own Image first when
            // it has one; that image stays enabled and only the rest are toggled.
            for (var i = 1; i < images.Length; i++)
            {
                images[i].enabled = active;
            }
        }
    }
}
