/*
 * Builds a level for the click-order game by instantiating two randomly chosen part prefabs under
 * the left and right slots and gathering their spawn points into one array. It keeps the created
 * parts so ClearLevel can destroy them before the next level.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class PowerOffRoverLevel : MonoBehaviour
    {
        [SerializeField] private Transform parent;
        [SerializeField] private int targetCount;
        [SerializeField] private Transform leftPartPosition;
        [SerializeField] private Transform rightPartPosition;
        [SerializeField] private PowerOffRoverLevelProvider[] levels;
        private List<PowerOffRoverLevelProvider> _currentParts = new List<PowerOffRoverLevelProvider>();

        public void ClearLevel()
        {
            foreach ( var part in _currentParts )
            {
                Destroy(part.gameObject);
            }
            _currentParts.Clear();
        }

        public ClampButtonsLevelData CreateLevel()
        {
            // The first selected part goes to the left slot and the second to the right; local
            // position and rotation are zeroed so each part sits exactly on its slot.
            var selected = levels.RandomFisherYates(2);
            List<ClampButtonSpawn> spawnPoints = new List<ClampButtonSpawn>();
            for ( int i = 0; i < selected.Count(); i++ )
            {
                var spawn = Instantiate(selected.ElementAt(i), i == 0 ? leftPartPosition : rightPartPosition);
                spawn.transform.localPosition = Vector3.zero;
                spawn.transform.localRotation = Quaternion.identity;
                // Spawn points are appended in part order, left part first.
                spawnPoints.AddRange(spawn.SpawnPoints);
                
                _currentParts.Add(spawn);
            }

            return new ClampButtonsLevelData()
            {
                Parent = parent,
                TargetCount = targetCount,
                SpawnPoints = spawnPoints.ToArray()
            };
        }
    }
}
