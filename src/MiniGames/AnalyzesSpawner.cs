/*
 * Spawns one card with a randomly chosen valid text, then a random number of wrong cards that draw
 * from the remaining texts. Each card gets a random spot inside a random spawn area and a random Z
 * rotation. The valid card is the first item in the returned list and is also returned through the
 * out parameter.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.MiniGames
{
    public class AnalyzesSpawner : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private Transform parent;
        [SerializeField] private RectTransform[] spawnAreas;
        [SerializeField] private Analyzes[] analyzesPrefabs;
        [SerializeField] private string[] analyzesTexts;

        [SerializeField] private int minWrongElements;
        [SerializeField] private int maxWrongElements;

        public List<Analyzes> Spawn(out Analyzes validAnalyzesInstance)
        {
            var analyzes = new List<Analyzes>();

            // The valid text is taken out of the copy, so wrong cards draw from the other texts,
            // possibly repeating among themselves.
            var notValidTexts = new List<string>(analyzesTexts);
            var analyzesValidText = notValidTexts.Random();
            notValidTexts.Remove(analyzesValidText);

            SpawnValid(analyzes, analyzesValidText);
            validAnalyzesInstance = analyzes.First();

            SpawnWrong(analyzes, notValidTexts);

            return analyzes;
        }

        private void SpawnValid(List<Analyzes> analyzes, string analyzesValidText)
        {
            var instance = CreateAnalyzes(analyzesPrefabs.Random());
            analyzes.Add(instance);

            instance.SetAnalyzesText(analyzesValidText);
        }
        private void SpawnWrong(List<Analyzes> analyzes, List<string> wrongTexts)
        {
            // The integer Random.Range excludes its max, so min 2 and max 5 yield 2 to 4 wrong
            // cards.
            var count = Random.Range(minWrongElements, maxWrongElements);
            for (int i = 0; i < count; i++)
            {
                var instance = CreateAnalyzes(analyzesPrefabs.Random());
                analyzes.Add(instance);

                instance.SetAnalyzesText(wrongTexts.Random());
            }
        }

        private Analyzes CreateAnalyzes(Analyzes prefab)
        {
            return Instantiate(prefab, GetRandomPosition(), GetRandomRotation(), parent);
        }

        private Vector3 GetRandomPosition()
        {
            var area = spawnAreas[Random.Range(0, spawnAreas.Length)];
            // Half the area's sizeDelta either side of its position, scaled by the canvas scale
            // factor to convert canvas units into a world offset.
            var x = Random.Range(-area.sizeDelta.x / 2, area.sizeDelta.x / 2) * canvas.scaleFactor;
            var y = Random.Range(-area.sizeDelta.y / 2, area.sizeDelta.y / 2) * canvas.scaleFactor;

            return new Vector3(x, y, area.position.z) + area.position;
        }

        private Quaternion GetRandomRotation()
        {
            // Integer range, so whole degrees from 0 to 179.
            var angle = Random.Range(0, 180);

            return Quaternion.Euler(Vector3.zero.ChangeZ(angle));
        }
    }
}
