/*
 * Links an optional click handler to one IClickable when constructed and removes that same handler
 * in Unsubscribe.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
   public class ClickableSubscription : ISubscription
    {
        /// <summary>
        /// Stored because removing a handler from an event needs the delegate that was added.
        /// </summary>
        private readonly System.Action onClick;
        private readonly IClickable clickable;
        
        public ClickableSubscription(IClickable clickable, System.Action onClick = null)
        {
            this.clickable = clickable;
            this.onClick = onClick;
            
            clickable.OnClicked += onClick;
        }

        public void Unsubscribe()
        {
            clickable.OnClicked -= onClick;
        }
    }
}
