/*
 * Forwards the OnSelected event of every WireBreak in an array to one handler that receives the
 * selected break. Unsubscribe removes the stored handler from all of them.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class WireBreaksSubscription : ISubscription
    {
        private readonly Action<WireBreak> onSelected;
        private readonly WireBreak[] wireBreaks;
        
        public WireBreaksSubscription(WireBreak[] wireBreaks, Action<WireBreak> onSelected)
        {
            this.wireBreaks = wireBreaks;
            this.onSelected = onSelected;

            foreach (var c in wireBreaks)
            {
                c.OnSelected += this.onSelected;
            }
        }

        public void Unsubscribe()
        {
            foreach (var c in wireBreaks)
            {
                c.OnSelected -= onSelected;
            }
        }
    }
}
