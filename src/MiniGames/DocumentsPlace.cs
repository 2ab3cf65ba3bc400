/*
 * A drop zone for documents: it reports whether a document's collider bounds overlap its own, and
 * it animates a grabbed document onto its grab point.
 */
using System.Collections;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class DocumentsPlace : MonoBehaviour
    {
        [SerializeField] private Collider2D collider;
        [SerializeField] private float grabDuration;
        [SerializeField] private Transform grabPoint;
        
        public IEnumerator GrabElement(Document element)
        {
            // Reparenting first makes the start position local to grabPoint, so lerping to zero
            // lands the document exactly on that point after grabDuration.
            element.transform.SetParent(grabPoint);
            var startPosition = element.transform.localPosition;
            yield return ProgressAnimation.Progress(delegate(float x)
            {
                element.transform.localPosition = Vector3.Lerp(startPosition, Vector3.zero, x);
            }, 0, 1, grabDuration);
        }

        public bool IsDocumentCollide(Document document)
        {
            // This is an overlap test of axis-aligned bounds, not of the exact collider shapes.
            return collider.bounds.Intersects(document.Bounds);
        }
    }
}
