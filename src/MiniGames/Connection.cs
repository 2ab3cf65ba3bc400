/*
 * Holds one cell's open sides and decides whether two cells link. Rotate turns every side one step
 * together. The public ConnectDirectionOpposite asks the other cell's Connection, through its
 * private overload, whether any of its sides faces back at any side of this one across the given
 * offset.
 */
using System;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    [Serializable]
    public class Connection
    {
        private ConnectionData[] connections;

        public Connection(ConnectionDirection[] directions)
        {
            connections = directions.Select(x => new ConnectionData(x)).ToArray();
        }

        public void Rotate()
        {
            // Indexing the array changes each ConnectionData struct in place. With foreach, a copy
            // would be rotated and the change lost.
            for (int i = 0; i < connections.Length; i++)
            {
                connections[i].RotateRight();
            }
        }

        /// <summary>
        /// positionVector is this cell's position minus the other's. The loop returns on the first
        /// matching pair, so the result is false only when no side matches any side of the other
        /// cell.
        /// </summary>
        public bool ConnectDirectionOpposite(Connection anotherConnection, CellGridPosition positionVector)
        {
            for (int i = 0; i < connections.Length; i++)
            {
                if (anotherConnection.ConnectDirectionOpposite(connections[i].Direction, positionVector))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// direction is a side of the calling cell. Up matches a Down side when the other cell is
        /// in the same column at a higher Y, and Right matches a Left side when it is in the same
        /// row at a higher X; Down and Left mirror these. Example: cell (1,1) with Up and other
        /// (1,2) with Down give offset (0,-1), so the result is true.
        /// </summary>
        private bool ConnectDirectionOpposite(ConnectionDirection direction, CellGridPosition positionVector)
        {
            for (int i = 0; i < connections.Length; i++)
            {
                switch (direction)
                {
                    case ConnectionDirection.Up:
                        if (connections[i].Direction == ConnectionDirection.Down && positionVector.X == 0 && positionVector.Y < 0)
                            return true;
                        break;
                    case ConnectionDirection.Right:
                        if (connections[i].Direction == ConnectionDirection.Left && positionVector.X < 0 && positionVector.Y == 0)
                            return true;
                        break;
                    case ConnectionDirection.Down:
                        if (connections[i].Direction == ConnectionDirection.Up && positionVector.X == 0 && positionVector.Y > 0)
                            return true;
                        break;
                    case ConnectionDirection.Left:
                        if (connections[i].Direction == ConnectionDirection.Right && positionVector.X > 0 && positionVector.Y == 0)
                            return true;
                        break;
                }
            }

            return false;
        }
    }
}
