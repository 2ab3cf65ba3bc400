/*
 * Keeps spawn points in lists keyed by grouping number and picks placements from them; the static
 * methods forward to the scene's single instance. A second dictionary holds busy points per
 * grouping. Placements avoid busy points until every point in the grouping is busy, and then the
 * busy list is cleared. Points become busy when they are chosen for a non-respawn placement, or
 * for a given number of seconds through SetBusyPointOnTime, and ResetBusySpawnPoints clears them
 * all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Spawn
{
    public class SpawnPointManager : SceneSingleton<SpawnPointManager>
    {
        public static void AddSpawnPoint(SpawnPoint spawnPoint)
        {
            Instance.AddSpawnPointInternal(spawnPoint);
        }
        
        /// <summary>
        /// Returns false and leaves position and rotation unchanged when the grouping has no
        /// points; otherwise it writes the chosen point's transform into them.
        /// </summary>
        public static bool GetPlacement(int grouping, bool isRespawn, ref Vector3 position, ref Quaternion rotation)
        {
            return Instance.GetPlacementInternal(grouping, isRespawn, ref position, ref rotation);
        }
        
        public static void RemoveSpawnPoint(SpawnPoint spawnPoint)
        {
            Instance.RemoveSpawnPointInternal(spawnPoint);
        }

        public static int GetRandomGrouping()
        {
            return Instance.GetRandomGroupingInternal();
        }
        
        public static void SetBusyPointOnTime(int grouping, Vector3 position, Quaternion rotation, int time)
        {
            Instance.SetBusyPointOnTimeInternal(grouping, position, rotation, time);
        }

        public static void ResetBusySpawnPoints()
        {
            Instance.ResetBusySpawnPointsInternal();
        }
        
        /// <summary>
        /// All registered points per grouping. A grouping's list is created with its first point
        /// and stays in the dictionary even after its points are removed.
        /// </summary>
        private readonly Dictionary<int, List<SpawnPoint>> spawnPointGroupings = new Dictionary<int, List<SpawnPoint>>();
        /// <summary>
        /// Points to avoid per grouping; the placement and busy-timer methods create these lists on
        /// first use.
        /// </summary>
        private readonly Dictionary<int, List<SpawnPoint>> busyPointsGroupings = new Dictionary<int, List<SpawnPoint>>();

        private void AddSpawnPointInternal(SpawnPoint spawnPoint)
        {
            AddSpawnPointGrouping(spawnPoint, spawnPoint.Grouping);
        }
        
        private void AddSpawnPointGrouping(SpawnPoint spawnPoint, int groupingIndex)
        {
            if (!spawnPointGroupings.TryGetValue(groupingIndex, out var spawnPoints))
            {
                spawnPoints = new List<SpawnPoint>();
                spawnPointGroupings.Add(groupingIndex, spawnPoints);
            }
            
            spawnPoints.Add(spawnPoint);
        }
        
        private bool GetPlacementInternal(int grouping, bool isRespawn, ref Vector3 position, ref Quaternion rotation)
        {
            if (!spawnPointGroupings.TryGetValue(grouping, out var spawnPoints) || spawnPoints.Count == 0)
            {
                Debug.LogError($"Error: Unable to find a spawn point with the grouping index {grouping}.");
                return false;
            }
            
            if (!busyPointsGroupings.TryGetValue(grouping, out var busyPoints))
            {
                busyPoints = new List<SpawnPoint>();
                busyPointsGroupings.Add(grouping, busyPoints);
            }

            // Remove busy points from available ones.
            if (busyPoints.Any() && busyPoints.Count < spawnPoints.Count)
            {
                spawnPoints = spawnPoints.Except(busyPoints).ToList();
            }
            else
            {
                // All the points are occupied, so we reset them.
                busyPoints.Clear();
            }

            // The list for the grouping holds at least one point here, so Random always has
            // something to pick.
            var spawnPoint = spawnPoints
                .Shuffle()
                .ToArray()
                .Random();

            // Respawns pick from the same pool but do not mark their point busy.
            if (!isRespawn)
            {
                busyPoints.Add(spawnPoint);
            }

            var targetTransform = spawnPoint.GetPlacement();
            position = targetTransform.position;
            rotation = targetTransform.rotation;
            return true;
        }

        private void RemoveSpawnPointInternal(SpawnPoint spawnPoint)
        {
            if (spawnPointGroupings.TryGetValue(spawnPoint.Grouping, out var spawnPoints))
            {
                spawnPoints.Remove(spawnPoint);
            }
        }

        private int GetRandomGroupingInternal()
        {
            // Returns -1 when no grouping has been registered; otherwise it returns any key at
            // random.
            if (!spawnPointGroupings.Any())
            {
                return -1;
            }
            
            var groupings = spawnPointGroupings.Keys.ToArray();
            return groupings.Random();
        }

        private async void SetBusyPointOnTimeInternal(int grouping, Vector3 position, Quaternion rotation, int time)
        {
            if (!spawnPointGroupings.TryGetValue(grouping, out var spawnPoints))
            {
                Debug.LogError($"Error: Unable to find a spawn point with the grouping index {grouping}.");
                return;
            }
            
            if (!busyPointsGroupings.TryGetValue(grouping, out var busyPoints))
            {
                busyPoints = new List<SpawnPoint>();
                busyPointsGroupings.Add(grouping, busyPoints);
            }
            
            // Matches by Unity's Vector3 equality, which tolerates tiny differences; rotation
            // plays no part in the match.
            var point = spawnPoints.FirstOrDefault(x => x.transform.position == position);
            // A point that is already busy is left alone, so no second timer starts for it.
            if (point != null && !busyPoints.Contains(point))
            {
                busyPoints.Add(point);
                // time is in seconds: 5 gives a 5000 ms delay, after which the point is freed
                // without blocking the caller.
                await Task.Delay(time * 1000);
                busyPoints.Remove(point);
            }
        }

        private void ResetBusySpawnPointsInternal()
        {
            busyPointsGroupings.Clear();
        }
    }
}
