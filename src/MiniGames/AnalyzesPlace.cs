/*
 * Drop slot for an Analyzes card. GrabElement reparents the card under grabPoint and tweens it
 * onto this slot's collider center over grabDuration. IsAnalyzesCollide tests whether the two
 * bounding boxes overlap.
 */
using UnityEngine;
using ElteVan.Mimicry.Utility;
using System.Collections;
using TMPro;

namespace ElteVan.Mimicry.MiniGames
{
    public class AnalyzesPlace : MonoBehaviour
    {
        [SerializeField] private Collider2D collider;
        [SerializeField] private float grabDuration;
        [SerializeField] private Transform grabPoint;

        [SerializeField] private TextMeshProUGUI text;

        public Vector3 ColliderCenter => collider.bounds.center;

        public IEnumerator GrabElement(Analyzes analyzes)
        {
            // Reparenting keeps the world position, so the start point read next is still where
            // the card was released.
            analyzes.transform.SetParent(grabPoint);

            var startPosition = analyzes.transform.position;
            yield return ProgressAnimation.Progress(x => analyzes.transform.position = Vector3.Lerp(startPosition, ColliderCenter, x), 0, 1, grabDuration);
        }

        public bool IsAnalyzesCollide(Analyzes analyzes) => collider.bounds.Intersects(analyzes.Bounds);

        public void SetAnalyzesText(string value)
        {
            text.text = value;
        }
    }
}
