/*
 * Forwards clicks of one circuit cell to a handler and removes that same handler in Unsubscribe.
 */
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using System;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class СircuitSubscription : ISubscription
    {
        /// <summary>
        /// Kept so that Unsubscribe can remove the delegate that was added.
        /// </summary>
        private readonly Action onClick;
        private readonly СircuitCell cell;

        public СircuitSubscription(СircuitCell cell, Action onClick)
        {
            this.cell = cell;
            this.onClick = onClick;

            this.cell.OnClicked += onClick;
        }

        public void Unsubscribe()
        {
            cell.OnClicked -= onClick;
        }
    }
}
