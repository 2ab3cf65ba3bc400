/*
 * Attaches one handler that receives the checked TextCell to the OnChecked event of every cell in
 * an array. Unsubscribe detaches it from each cell again.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class TextCellsCheckedSubscription : ISubscription
    {
        private readonly Action<TextCell> onChecked;

        private readonly TextCell[] textCells;

        public TextCellsCheckedSubscription(TextCell[] textCells, Action<TextCell> onChecked)
        {
            this.textCells = textCells;
            this.onChecked = onChecked;

            foreach (var c in textCells)
            {
                c.OnChecked += this.onChecked;
            }
        }

        public void Unsubscribe()
        {
            foreach (var c in textCells)
            {
                c.OnChecked -= onChecked;
            }
        }
    }
}
