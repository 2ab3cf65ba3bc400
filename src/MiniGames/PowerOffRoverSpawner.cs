/*
 * Creates one clamp button per spawn point of a level, placed at its clamp point with no rotation
 * under the level parent, and returns the buttons in spawn-point order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class PowerOffRoverSpawner : MonoBehaviour
    {
        [SerializeField] private ClampButton buttonPrefab;

        public List<ClampButton> Spawn( ClampButtonsLevelData level )
        {
            List<ClampButton> clampButtons = new List<ClampButton>();
            foreach ( var spawnPoint in level.SpawnPoints )
            {
                var clamp = Instantiate(buttonPrefab, spawnPoint.ClampPoint.position, Quaternion.identity, level.Parent);
                // Moves the indicator to its own point and resets the button to unnumbered and
                // unselected.
                clamp.Initialize(spawnPoint.IndicatorPoint.position);
                clampButtons.Add(clamp);
            }

            return clampButtons;
        }
    }
}
