/*
 * Serializable record of one circuit cell in a СircuitConfig: its sprite, type, open sides, grid
 * slot and starting rotation. СircuitCellsSpawner reads it to build each СircuitCell.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    [Serializable]
    public struct CellSpawnData
    {
        public Sprite Sprite;
        public СircuitCellType Type;
        public ConnectionDirection[] Connections;
        public CellGridPosition Position;
        public Quaternion Rotation;

        public CellSpawnData(ConnectionDirection[] connections, СircuitCellType type, 
                             CellGridPosition position, Quaternion rotation, Sprite sprite)
        {
            // The array reference is stored as is, so the struct shares the caller's array.
            Connections = connections;
            Position = position;
            Type = type;
            Rotation = rotation;
            Sprite = sprite;
        }
    }
}
