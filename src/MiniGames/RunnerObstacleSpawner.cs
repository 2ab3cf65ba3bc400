/*
 * Creates one obstacle per call: a randomly chosen slot prefab placed at the given x under parent,
 * and a randomly chosen view instantiated and fitted into that slot. Two RepeatCounters, built on
 * first use, limit how often the same slot or view prefab comes up in a row.
 */
using ElteVan.Mimicry.Utility.Extensions;

using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class RunnerObstacleSpawner : MonoBehaviour
    {
        [SerializeField]
        private RectTransform parent;

        [SerializeField]
        private int maxRepeatObstacles = 2;

        [SerializeField]
        private int maxRepeatViews = 2;

        [SerializeField]
        private RectTransform[] obstacles;

        [SerializeField]
        private ObstacleView[] obstacleViews;

        private RepeatCounter<RectTransform> validObstacles;
        private RepeatCounter<ObstacleView> validViews;

        private bool initialized;

        public void Initialize()
        {
            if(initialized == false)
            {
                validObstacles = new(obstacles, maxRepeatObstacles);
                validViews = new(obstacleViews, maxRepeatViews);

                initialized = true;
            }
        }

        public void Clear()
        {
            // Before the first Spawn there are no counters to reset, so they are cleared only once
            // they exist.
            if(initialized)
            {
                validObstacles.Clear();
                validViews.Clear();
            }
        }

        public ObstacleView Spawn(float positionX)
        {
            if(initialized == false)
            {
                Initialize();
            }

            var position = new Vector3(positionX, 0, 0);

            var instantiated = Instantiate(validObstacles.Get(), parent);
            instantiated.anchoredPosition = position;

            var view = Instantiate(validViews.Get());
            view.Initialize(instantiated);

            return view;
        }
    }
}
