/*
 * Attaches one handler to the OnButtonPressed event of every given button and detaches it in
 * Unsubscribe, so a caller can hold the whole keypad as one ISubscription.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.MiniGames
{
    public class CombinationButtonsSubscription : ISubscription
    {
        private readonly CombinationButton[] combinationButton;
        private readonly Action<int, CombinationButton> onButtonPressed;

        public CombinationButtonsSubscription(CombinationButton[] combinationButton, Action<int, CombinationButton> onButtonPressed)
        {
            this.combinationButton = combinationButton;
            this.onButtonPressed = onButtonPressed;
            foreach ( var c in combinationButton )
            {
                c.OnButtonPressed += this.onButtonPressed;
            }
        }
        
        public void Unsubscribe()
        {
            foreach ( var c in combinationButton )
            {
                // Removes the same delegate instance that was added, which is why the handler is
                // kept in a field.
                c.OnButtonPressed -= onButtonPressed;
            }
        }
    }
}
