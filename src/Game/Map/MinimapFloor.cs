/*
 * Shows only the minimap layer for the floor the local player is on.
 */
using System;
using ElteVan.Mimicry.Objects.Floor;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Map
{
    /// <summary>
    /// currentFloor starts at 0, so layers are switched only once FloorManager reports a floor
    /// different from the last one seen.
    /// </summary>
    public class MinimapFloor : MonoBehaviour
    {
        [SerializeField] private FloorMap[] maps;

        private int currentFloor;
        
        /// <summary>
        /// Checks every frame but touches the map objects only when the floor changes. Each entry
        /// is activated exactly when its floor matches, so several entries for one floor would all
        /// be shown.
        /// </summary>
        private void Update()
        {
            if (currentFloor == FloorManager.Instance.CurrentPlayerFloor)
                return;
            
            currentFloor = FloorManager.Instance.CurrentPlayerFloor;
            foreach (var floorMap in maps)
                floorMap.map.SetActive(floorMap.floor == currentFloor);
        }
    }

    /// <summary>
    /// One minimap layer and the floor number it belongs to.
    /// </summary>
    [Serializable]
    public class FloorMap
    {
        public int floor;
        public GameObject map;
    }
}
