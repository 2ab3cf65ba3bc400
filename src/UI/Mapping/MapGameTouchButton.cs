/*
 * Map element paired with a TouchButton. It resets the button's default position at Start and on
 * every UIMapChanged event until the element is destroyed.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Rewired.ComponentControls;
using UnityEngine;
using UnityEngine.UIElements;
using AsyncOperation = UnityEngine.AsyncOperation;

namespace ElteVan.Mimicry.UI.Mapping
{
    [RequireComponent(typeof(TouchButton))]
    public class MapGameTouchButton : MapElement
    {
        private readonly Subscriptions subscriptions = new Subscriptions();
        private TouchButton touchButton;

        private void Start()
        {
            touchButton = GetComponent<TouchButton>();
            subscriptions.Add(EventBus.Subscribe<UIMapChanged>(SetDefaultPosition));

            SetDefaultPosition();
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }

        private void Reset()
        {
            SetId();
        }

        private void SetId()
        {
            if (string.IsNullOrEmpty(Id))
                Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Task.Yield hands control back and resumes later on Unity's synchronization context. The
        /// reset therefore runs after the current call stack has finished, including any other
        /// handlers of the same event. Because this method is async void, an exception here reaches
        /// no caller.
        /// </summary>
        private async void SetDefaultPosition()
        {
            await Task.Yield();
            touchButton.SetDefaultPosition();
        }
    }
}
