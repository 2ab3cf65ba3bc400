/*
 * One open side of a circuit cell, stored as a ConnectionDirection. RotateRight advances it by one
 * enum step and wraps back to Up once the value passes Left.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    [Serializable]
    public struct ConnectionData
    {
        [field: SerializeField] public ConnectionDirection Direction { get; private set; }

        public ConnectionData(ConnectionDirection initDirection)
        {
            Direction = initDirection;
        }

        public void RotateRight()
        {
            Direction = (ConnectionDirection)((int)Direction + 1);

            if (Direction > ConnectionDirection.Left)
                Direction = ConnectionDirection.Up;
        }
    }
}
