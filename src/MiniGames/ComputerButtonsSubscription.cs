/*
 * Attaches one shared handler to the OnButtonClicked event of every given button and detaches it
 * again in Unsubscribe, so a caller can manage all the buttons as a single ISubscription.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class ComputerButtonsSubscription : ISubscription
    {
        private readonly ComputerButton[] buttons;
        private readonly Action<ComputerButton> onButtonClicked;
        
        public ComputerButtonsSubscription(ComputerButton[] buttons, Action<ComputerButton> onButtonClicked)
        {
            this.buttons = buttons;
            this.onButtonClicked = onButtonClicked;
            foreach (var button in buttons)
            {
                button.OnButtonClicked += this.onButtonClicked;
            }
        }

        public void Unsubscribe()
        {
            foreach (var button in buttons)
            {
                // Removes the same delegate instance that the constructor added, which is what
                // lets -= find it and take it off.
                button.OnButtonClicked -= onButtonClicked;
            }
        }
    }
}
