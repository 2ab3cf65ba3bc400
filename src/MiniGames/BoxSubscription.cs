/*
 * Attaches one position-changed handler to every LevelBox in an array and detaches it from the
 * same array in Unsubscribe, so one call drops all of the box listeners.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using  UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class BoxSubscription : ISubscription
    {
        /// <summary>
        /// Kept so that Unsubscribe removes the same delegate instance the constructor added.
        /// </summary>
        private readonly Action<Vector2> onPositionChanged;

        private readonly LevelBox[] boxes;

        public BoxSubscription(LevelBox[] boxes, Action<Vector2> onPositionChanged)
        {
            this.boxes = boxes;
            this.onPositionChanged = onPositionChanged;

            foreach (var b in boxes)
            {
                b.OnPositionChanged += this.onPositionChanged;
            }
        }

        public void Unsubscribe()
        {
            foreach (var b in boxes)
            {
                b.OnPositionChanged -= onPositionChanged;
            }
        }
    }
}
