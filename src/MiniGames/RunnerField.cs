/*
 * Builds and scrolls the runner track. Initialize clears old obstacles, resets the level rect to
 * the start point, lays out obstaclesCount obstacles left to right with random gaps, and widens
 * the level to fit them. Scroll adds elapsed time and slides the level left so that after Length
 * seconds it has moved from the start position to minus its own width. CanScroll turns false once
 * the elapsed time exceeds Length.
 */
using System.Collections.Generic;

using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class RunnerField : MonoBehaviour
    {
        [SerializeField]
        private RectTransform startTrackkPoint;

        [field: SerializeField]
        public float Length { get; private set; }

        [SerializeField]
        private RectTransform level;

        [SerializeField]
        private RunnerObstacleSpawner spawner;

        [SerializeField]
        private float obstaclesSpaceMin;

        [SerializeField]
        private float obstaclesSpaceMax;

        [SerializeField]
        private int obstaclesCount;

        private List<GameObject> obstacles = new List<GameObject>();

        private Vector3 startTrackPosition;

        private float currentTrackTime;

        public void Initialize()
        {
            Clear();

            startTrackPosition = startTrackkPoint.anchoredPosition;

            level.position = startTrackkPoint.position;
            level.sizeDelta = startTrackkPoint.sizeDelta;
            level.anchoredPosition = startTrackkPoint.anchoredPosition;

            currentTrackTime = 0;

            var positionX = 0f;

            for (int i = 0; i < obstaclesCount; i++)
            {
                var obstacle = spawner.Spawn(positionX);

                // The next slot starts after this obstacle's scaled width plus a random gap; width
                // 120 and gap 80 place the next one 200 further along.
                positionX += obstacle.GetSizeDelta().x + Random.Range(obstaclesSpaceMin, obstaclesSpaceMax);
                // The slot that holds the view is tracked, so Clear destroys the slot and its view
                // together.
                obstacles.Add(obstacle.transform.parent.gameObject);
            }

            level.sizeDelta = new Vector2(positionX, level.sizeDelta.y);
        }

        public bool CanScroll()
        {
            return currentTrackTime <= Length;
        }

        public void Scroll()
        {
            currentTrackTime += Time.deltaTime;
            MoveTrack(currentTrackTime);
        }

        private void Clear()
        {
            foreach(var obstacle in obstacles)
            {
                Destroy(obstacle);
            }

            obstacles.Clear();
            spawner.Clear();
        }

        private void MoveTrack(float pastTime)
        {
            // Example: start x 0, level width 1000 and Length 20 give a speed of -50 per second,
            // so the level sits at -500 after 10 s and at -1000 after 20 s.
            var delta = (-level.sizeDelta.x - startTrackPosition.x);
            var speed = delta / Length;
            var xAnchor = (startTrackPosition.x + speed * pastTime);
            level.anchoredPosition = new Vector2(xAnchor, level.anchoredPosition.y);
        }

        private void OnValidate()
        {
            // Keeps the editor values ordered so that Random.Range receives min no greater than
            // max.
            if(obstaclesSpaceMin > obstaclesSpaceMax)
            {
                obstaclesSpaceMin = obstaclesSpaceMax;
            }
            else if(obstaclesSpaceMax < obstaclesSpaceMin)
            {
                obstaclesSpaceMax = obstaclesSpaceMin;
            }
        }
    }
}
