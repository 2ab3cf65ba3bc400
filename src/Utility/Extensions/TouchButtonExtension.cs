/*
 * Subscribes an action to a Rewired TouchButton's onButtonDown and returns the ISubscription from
 * that Subscribe call.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Rewired.ComponentControls;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class TouchButtonExtension
    {
        public static ISubscription OnButtonDown(this TouchButton button, Action action)
        {
            return button.onButtonDown.Subscribe(action);
        }
    }
}
