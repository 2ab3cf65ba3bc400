/*
 * Creates the plants for one round. It spawns validElements copies of one randomly chosen prefab
 * marked true, plus a random number of plants from the remaining prefabs marked false. Each plant
 * is placed at a random point in a random spawn area with a random rotation around z.
 */
using System.Collections.Generic;
using UnityEngine;
using ElteVan.Mimicry.Utility.Extensions;
using System.Linq;

namespace ElteVan.Mimicry.MiniGames
{
    public class PlantsSpawner : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private Transform parent;
        [SerializeField] private RectTransform[] spawnAreas;
        [SerializeField] private Plant[] plantsPrefabs;
        [SerializeField] private int validElements;
        [SerializeField] private int minWrongElements;
        [SerializeField] private int maxWrongElements;

        public Dictionary<Plant, bool> Spawn(out Plant validPlantInstance)
        {
            Dictionary<Plant, bool> plants = new Dictionary<Plant, bool>();
            List<Plant> wrongPlants = plantsPrefabs.ToList();

            Plant validPrefab = plantsPrefabs.Random();
            // Remove takes out only the first match, so if the same prefab appears twice in the
            // array, it can still be spawned as a wrong plant.
            wrongPlants.Remove(validPrefab);

            SpawnValid(plants, validPrefab);
            // Only valid plants have been added at this point, so First returns one of them. With
            // validElements set to 0, First throws.
            validPlantInstance = plants.Keys.First();
            SpawnWrong(plants, wrongPlants);

            return plants;
        }

        private void SpawnValid(Dictionary<Plant, bool> plants, Plant validPrefab)
        {
            for (int i = 0; i < validElements; i++)
            {
                Plant validPlant = CreatePlant(validPrefab);
                plants.Add(validPlant, true);
            }
        }

        private void SpawnWrong(Dictionary<Plant, bool> plants, List<Plant> wrongPlants)
        {
            // The integer Random.Range excludes its upper bound: a minimum of 2 and a maximum of 5
            // gives 2, 3 or 4 wrong plants.
            int wrongElementsCount = Random.Range(minWrongElements, maxWrongElements);
            for (int i = 0; i < wrongElementsCount; i++)
            {
                Plant wrongPlant = CreatePlant(wrongPlants.Random());
                plants.Add(wrongPlant, false);
            }
        }

        private Plant CreatePlant(Plant prefab)
        {
            return Instantiate(prefab, GetRandomPosition(), GetRandomRotation(), parent);
        }

        private Vector3 GetRandomPosition()
        {
            var region = spawnAreas[Random.Range(0, spawnAreas.Length)];
            // The offset stays within half the area's size, scaled by the canvas factor. A width
            // of 200 with a factor of 1.5 gives an offset between -150 and 150.
            float offsetX = Random.Range(-region.sizeDelta.x / 2, region.sizeDelta.x / 2) * canvas.scaleFactor;
            float offsetY = Random.Range(-region.sizeDelta.y / 2, region.sizeDelta.y / 2) * canvas.scaleFactor;
            return new Vector3(offsetX, offsetY, region.position.z) + region.position;
        }

        private Quaternion GetRandomRotation()
        {
            // The integer overload gives whole degrees from 0 to 179.
            float randomZRotation = Random.Range(0, 180);
            return Quaternion.Euler(Vector3.zero.ChangeZ(randomZRotation));
        }
    }
}
