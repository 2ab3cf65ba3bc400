/*
 * Registers itself with SpawnPointManager under its grouping number while enabled, and offers its
 * own transform as the placement.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Game.Spawn
{
    public class SpawnPoint : MonoBehaviour
    {
        public int Grouping => grouping;
        
        [Tooltip("An index value used to group multiple sets of spawn " +
                 "points. A value of -1 will ignore the grouping.")]
        [SerializeField]
        protected int grouping = -1;

        private void OnEnable()
        {
            SpawnPointManager.AddSpawnPoint(this);
        }

        /// <summary>
        /// Returns the live transform, so position and rotation are read at the moment the manager
        /// asks.
        /// </summary>
        public Transform GetPlacement()
        {
            return transform;
        }

        private void OnDisable()
        {
            var spawnPointManager = SpawnPointManager.Instance;
            if (spawnPointManager)
            {
                SpawnPointManager.RemoveSpawnPoint(this);
            }
        }
    }
}
