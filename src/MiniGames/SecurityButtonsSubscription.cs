/*
 * Attaches one handler that receives an int to every SecurityButton's OnButtonPressed event.
 * Unsubscribe removes the stored handler from each button in the same array.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class SecurityButtonsSubscription : ISubscription
    {
        private readonly Action<int> onButtonPressed;
        private readonly SecurityButton[] securityButtons;
        
        public SecurityButtonsSubscription(SecurityButton[] securityButtons, Action<int> onButtonPressed)
        {
            this.securityButtons = securityButtons;
            this.onButtonPressed = onButtonPressed;

            foreach (var b in securityButtons)
            {
                b.OnButtonPressed += this.onButtonPressed;
            }
        }

        public void Unsubscribe()
        {
            foreach (var b in securityButtons)
            {
                b.OnButtonPressed -= onButtonPressed;
            }
        }
    }
}
