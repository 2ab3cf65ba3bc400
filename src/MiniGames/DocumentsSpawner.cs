/*
 * Instantiates a level's documents under one parent, at random points inside random spawn areas
 * and with random tilts. It returns them keyed by whether each is a valid pick. Spawn first adds
 * exactly validElements valid documents. It then adds a random number of wrong documents from the
 * same prefab set and a random number of props, and marks all of those false.
 */
using System.Collections.Generic;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class DocumentsSpawner : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private Transform parent;
        [SerializeField] private RectTransform[] spawnAreas;
        [SerializeField] private Document[] documentPrefabs;
        [SerializeField] private Document[] propsPrefabs;
        
        [SerializeField] private int validElements;
        [SerializeField] private int minWrongDocuments;
        [SerializeField] private int maxWrongDocuments;
        [SerializeField] private int minProps;
        [SerializeField] private int maxProps;

        /// <summary>
        /// Builds a fresh dictionary on every call. Each key is a newly created instance, so Add
        /// never meets a duplicate.
        /// </summary>
        public Dictionary<Document, bool> Spawn()
        {
            var documents = new Dictionary<Document, bool>();
            SpawnValid(documents);
            SpawnWrong(documents);
            return documents;
        }

        private void SpawnValid(Dictionary<Document, bool> documents)
        {
            for (var i = 0; i < validElements; i++)
            {
                var document = CreateDocument(documentPrefabs.Random());
                documents.Add(document, true);
            }
        }
        
        private void SpawnWrong(Dictionary<Document, bool> documents)
        {
            // The integer Random.Range excludes its upper bound, hence the +1. For example, min 2
            // and max 4 yields 2, 3 or 4.
            var wrongDocuments = Random.Range(minWrongDocuments, maxWrongDocuments + 1);
            for (var i = 0; i < wrongDocuments; i++)
            {
                var document = CreateDocument(documentPrefabs.Random());
                documents.Add(document, false);
            }
            var wrongProps = Random.Range(minProps, maxProps + 1);
            for (var i = 0; i < wrongProps; i++)
            {
                var document = CreateDocument(propsPrefabs.Random());
                documents.Add(document, false);
            }
        }
        
        private Document CreateDocument(Document prefab)
        {
            // Each document becomes a child of parent, with a position and rotation picked
            // separately on every call.
            return Instantiate(prefab, GetRandomPosition(), GetRandomRotation(), parent);
        }

        private Vector3 GetRandomPosition()
        {
            var area = spawnAreas[Random.Range(0, spawnAreas.Length)];
            // Treats sizeDelta as the area's size and scales the half extents by the canvas
            // scaleFactor. For example, width 200 at scale 1.5 gives x between -150 and 150 around
            // the area's position.
            var randX = Random.Range(-area.sizeDelta.x / 2, area.sizeDelta.x / 2) * canvas.scaleFactor;
            var randY = Random.Range(-area.sizeDelta.y / 2, area.sizeDelta.y / 2) * canvas.scaleFactor;
            return new Vector3(randX, randY, area.position.z) + area.position;
        }

        private Quaternion GetRandomRotation()
        {
            // The integer overload gives whole degrees from 0 to 179, applied around z only.
            var rand = Random.Range(0, 180);
            return Quaternion.Euler(Vector3.zero.ChangeZ(rand));
        }
    }
}
