/*
 * Hands out stick points in order and deactivates the place once all of them are taken; OnReset
 * starts over from the first point.
 */
using UnityEngine;



namespace ElteVan.Mimicry.MiniGames
{
    public class SticksPlace : DynamitePlace
    {
        [SerializeField] private Transform[] sticksPoints;

        private int busyPoints;



        protected override Transform GetNextPoint(DynamiteElement element)
        {
            // With three points, the first three calls return points 0, 1 and 2; a fourth logs an
            // error and returns point 0 again.
            if (busyPoints >= sticksPoints.Length)
            {
                Debug.LogError("No more points");
                return sticksPoints[0];
            }

            var point = sticksPoints[busyPoints];
            busyPoints++;

            return point;
        }

        protected override void EndGrab()
        {
            if (busyPoints >= sticksPoints.Length)
            {
                SetActivePlace(false);
            }
        }

        protected override void OnReset()
        {
            busyPoints = 0;
        }
    }
}
