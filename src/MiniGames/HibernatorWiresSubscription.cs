/*
 * Holds one EndDrag handler on one wire and removes that same delegate in Unsubscribe, so the game
 * can clear wire handlers through its Subscriptions collection.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class HibernatorWiresSubscription : ISubscription
    {
        private readonly HibernatorWire hibernatorWire;
        private readonly Action<Vector3> endDrag;
        public HibernatorWiresSubscription( HibernatorWire hibernatorWire, Action<Vector3> endDrag )
        {
            this.hibernatorWire = hibernatorWire;
            this.endDrag = endDrag;
            this.hibernatorWire.EndDrag += this.endDrag;
        }
        
        public void Unsubscribe()
        {
            hibernatorWire.EndDrag -= endDrag;
        }
    }
}
