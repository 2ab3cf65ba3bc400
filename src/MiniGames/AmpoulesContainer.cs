/*
 * Gets an ampoule set and a target volume from the spawner, puts each ampoule on its own spawn
 * point, and remembers that point so the ampoule can be tweened back later. Every spawned
 * ampoule's starting value also becomes its max, so each starts full, and MaxVolume is the sum of
 * those values. Clear destroys the instances and zeroes MaxVolume before the next Spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace ElteVan.Mimicry.MiniGames
{
    public class AmpoulesContainer : MonoBehaviour
    {
        public IEnumerable<Ampoule> Ampoules => ampoules.Keys;
        public decimal TargetVolume { get; private set; }
        public decimal MaxVolume { get; private set; }
        /// <summary>
        /// Each live ampoule mapped to its home position; the keys also serve as the public
        /// Ampoules list.
        /// </summary>
        private readonly Dictionary<Ampoule, Vector3> ampoules = new Dictionary<Ampoule, Vector3>();

        [SerializeField] private AmpoulesSpawner spawner;
        [SerializeField] private Transform[] spawnPoints;

        public void Spawn()
        {
            var spawnedAmpoules = spawner.Spawn(out var targetAmpoule);
            TargetVolume = targetAmpoule;
            // Activates exactly as many spawn points as there are ampoules before placing them.
            SetActiveSpawnPoints(spawnedAmpoules.Count());
            SpawnAmpoules(spawnedAmpoules);
        }

        public void Clear()
        {
            MaxVolume = decimal.Zero;
            foreach (var ampoule in ampoules.Keys)
            {
                Destroy(ampoule.gameObject); 
            }

            ampoules.Clear();
        }

        public void SetUpdatingAmpoules(bool updating, Ampoule except = null)
        {
            foreach (var ampoule in ampoules.Keys)
            {
                if(ampoule != except)
                {
                    ampoule.SetUpdating(updating);
                }
            }
        }

        private void SetActiveSpawnPoints(int count)
        {
            for (int i = 0; i < spawnPoints.Length; i++)
            {
                spawnPoints[i].gameObject.SetActive(i < count);
            }
            // Forces a layout pass so the spawn points' positions are current before they are
            // read.
            Canvas.ForceUpdateCanvases();
        }

        private void SpawnAmpoules(IEnumerable<Ampoule> spawnedAmpoules)
        {
            var spawnerIndex = 0;
            foreach (var spawned in spawnedAmpoules)
            {
                // Ampoule i goes to spawn point i, so spawnPoints needs at least as many entries
                // as ampoules.
                AddAmpoule(spawned, spawnPoints[spawnerIndex].position);
                spawned.SetMaxValue(spawned.Value);
                MaxVolume += spawned.Value;
                spawnerIndex++;
            }
        }

        private void AddAmpoule(Ampoule ampoule, Vector3 position)
        {
            ampoule.transform.position = position;
            ampoules.Add(ampoule, position);
        }

        public IEnumerator ReturnAmpoule(Ampoule ampoule)
        {
            // The ampoule stops taking drag updates until it is back home.
            ampoule.SetUpdating(false);
            yield return MoveAmpoule(ampoule);
            ampoule.SetUpdating(true);
        }

        public IEnumerator MoveAmpoule(Ampoule ampoule)
        {
            // An ampoule that was never added gets Vector3.zero as its destination.
            ampoules.TryGetValue(ampoule, out var point);
            yield return ampoule.MoveToLocalZero(point);
        }
    }
}
