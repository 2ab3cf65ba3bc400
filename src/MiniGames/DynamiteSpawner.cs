/*
 * Builds one round of a dynamite assembly puzzle. It turns the shared parent of the stick and
 * scotch places to a random angle, then spawns the required correct stick and scotch elements at
 * that same rotation. After that it adds a random number of decoy elements at other angles. Each
 * element appears at a random point inside a randomly chosen spawn area. Spawn returns every
 * created element plus a map from each correct element to its place, so the caller can tell
 * correct pieces from decoys.
 */
using System.Collections.Generic;
using UnityEngine;

using ElteVan.Mimicry.Utility.Extensions;



namespace ElteVan.Mimicry.MiniGames
{
    public class DynamiteSpawner : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private Transform parent;
        [SerializeField] private Transform placesParent;
        [SerializeField] private RectTransform[] spawnAreas;
        /// <summary>
        /// Lower bound of the extra angle added in GetRandomRotation; the upper bound is 180
        /// degrees.
        /// </summary>
        [SerializeField] private float wrongAngleOffset;

        [SerializeField] private ElementData stick;
        [SerializeField] private ElementData scotch;



        public SpawnInfo Spawn(SticksPlace sticksPlace, ScotchPlace scotchPlace)
        {
            var spawned = new List<DynamiteElement>();
            var validElements = new Dictionary<DynamiteElement, DynamitePlace>();

            // Must run before SpawnValid, because correct elements copy placesParent.rotation when
            // they are created.
            SetPlacesRotation();

            SpawnValid(spawned, sticksPlace, scotchPlace, validElements);

            SpawnWrong(spawned);

            return new SpawnInfo(spawned, validElements);
        }



        private void SetPlacesRotation()
        {
            placesParent.rotation = GetRandomRotation();
        }

        private void SpawnValid(List<DynamiteElement> spawned, DynamitePlace sticksPlace, DynamitePlace scotchPlace, Dictionary<DynamiteElement, DynamitePlace> validElements)
        {
            SpawnValidElements(stick.Prefab, sticksPlace, stick.ValidElements, spawned, validElements);
            SpawnValidElements(scotch.Prefab, scotchPlace, scotch.ValidElements, spawned, validElements);
        }

        private void SpawnWrong(List<DynamiteElement> spawned)
        {
            SpawnWrongElements(stick.Prefab, spawned, stick.MinVrongElements, stick.MaxVrongElements);
            SpawnWrongElements(scotch.Prefab, spawned, scotch.MinVrongElements, scotch.MaxVrongElements);
        }



        private void SpawnValidElements(DynamiteElement prefab, DynamitePlace place, int count, List<DynamiteElement> spawned, Dictionary<DynamiteElement, DynamitePlace> validElements)
        {
            for (int i = 0; i < count; i++)
            {
                var element = CreateElement(prefab, spawned, placesParent.rotation);
                validElements.Add(element, place);
            }
        }

        private void SpawnWrongElements(DynamiteElement prefab, List<DynamiteElement> spawned, int min, int max)
        {
            // Int Random.Range excludes max, so MinVrongElements 2 and MaxVrongElements 5 give 2,
            // 3 or 4 decoys; equal bounds give exactly min.
            int count = Random.Range(min, max);

            for (int i = 0; i < count; i++)
            {
                CreateElement(prefab, spawned, GetRandomRotation());
            }
        }


        private DynamiteElement CreateElement(DynamiteElement prefab, List<DynamiteElement> spawned, Quaternion rotation)
        {
            // Int Random.Range excludes the length, so the index fits a non-empty spawnAreas; an
            // empty array would make index 0 out of range.
            var position = spawnAreas[Random.Range(0, spawnAreas.Length)].GetRandomPosition(canvas);
            var element = Instantiate(prefab, position, rotation, parent);

            spawned.Add(element);

            return element;
        }

        private Quaternion GetRandomRotation()
        {
            // Adds an offset between wrongAngleOffset and 180 to the places' current z angle.
            // Example: with z 30 and offset 20, the result lies between 50 and 210 degrees.
            float angle = placesParent.localEulerAngles.z + Random.Range(wrongAngleOffset, 180);
            return Quaternion.Euler(Vector3.zero.ChangeZ(angle));
        }



        /// <summary>
        /// Result of Spawn. Spawned lists every created element, correct and decoy, while
        /// ValidElements maps only the correct ones to their target place.
        /// </summary>
        public struct SpawnInfo
        {
            public List<DynamiteElement> Spawned;
            public Dictionary<DynamiteElement, DynamitePlace> ValidElements;

            public SpawnInfo(List<DynamiteElement> spawned, Dictionary<DynamiteElement, DynamitePlace> validElements)
            {
                Spawned = spawned;
                ValidElements = validElements;
            }
        }

        /// <summary>
        /// Inspector settings for one element kind: the prefab, how many correct copies to spawn,
        /// and the range for decoy copies.
        /// </summary>
        [System.Serializable]
        public struct ElementData
        {
            public DynamiteElement Prefab;

            public int ValidElements;

            public int MinVrongElements;
            public int MaxVrongElements;
        }
    }
}
