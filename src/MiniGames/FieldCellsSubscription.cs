/*
 * Forwards the Rotated event of every FieldCell in an array to one handler that receives the
 * rotated cell. Unsubscribe detaches that handler from all of them.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class FieldCellsSubscription : ISubscription
    {
        /// <summary>
        /// Kept so the same delegate can be removed later.
        /// </summary>
        private readonly Action<FieldCell> onCellRotated;
        
        private readonly FieldCell[] fieldCells;

        public FieldCellsSubscription(FieldCell[] fieldCells, Action<FieldCell> onCellRotated)
        {
            this.fieldCells = fieldCells;
            this.onCellRotated = onCellRotated;

            foreach (var c in fieldCells)
            {
                c.Rotated += this.onCellRotated;
            }
        }

        public void Unsubscribe()
        {
            foreach (var c in fieldCells)
            {
                c.Rotated -= onCellRotated;
            }
        }
    }
}
