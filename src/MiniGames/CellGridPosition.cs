/*
 * Integer grid coordinates with component-wise addition and subtraction. Circuit cells use them
 * both as grid slots and as the offset between two cells.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    [Serializable]
    public struct CellGridPosition
    {
        public int X;
        public int Y;

        public static CellGridPosition operator +(CellGridPosition a, CellGridPosition b) =>
            new CellGridPosition { X = a.X + b.X, Y = a.Y + b.Y };

        /// <summary>
        /// Example: (3,1) - (3,2) gives (0,-1), the offset Connection uses to check for an Up/Down
        /// match.
        /// </summary>
        public static CellGridPosition operator -(CellGridPosition a, CellGridPosition b) =>
            new CellGridPosition { X = a.X - b.X, Y = a.Y - b.Y};
    }
}
