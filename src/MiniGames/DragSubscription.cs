/*
 * Binds up to four optional handlers to one BaseDragging: drag start, drag end, each drag move and
 * selection. Unsubscribe removes all four. KeysGame in this document passes only the start and end
 * handlers and leaves the others null.
 */
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using System;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class DragSubscription : ISubscription
    {
        private readonly Action<Vector3> onDragStarted;
        private readonly Action<Vector3> onDragEnded;
        private readonly Action<Vector3> onDragged;
        private readonly Action onSelected;

        private readonly BaseDragging dragging;

        public DragSubscription(BaseDragging dragging, Action<Vector3> onDragStarted = null, Action<Vector3> onDragEnded = null, Action<Vector3> onDragged = null, Action onSelected = null)
        {
            this.dragging = dragging;
            this.onDragStarted = onDragStarted;
            this.onDragEnded = onDragEnded;
            this.onDragged = onDragged;
            this.onSelected = onSelected;

            dragging.OnDragStarted += onDragStarted;
            dragging.OnDragEnded += onDragEnded;
            dragging.OnDragged += onDragged;
            dragging.OnSelected += onSelected;
        }


        /// <summary>
        /// Removes each stored delegate from the event it was added to. The fields hold the same
        /// instances the constructor attached.
        /// </summary>
        public void Unsubscribe()
        {
            dragging.OnDragStarted -= onDragStarted;
            dragging.OnDragEnded -= onDragEnded;
            dragging.OnDragged -= onDragged;
            dragging.OnSelected -= onSelected;
        }
    }
}
