/*
 * Draggable sample card with a text label. While Updating, it records the AnalyzesPlace slots it
 * enters or leaves, and it exposes its collider bounds for overlap tests.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

namespace ElteVan.Mimicry.MiniGames
{
    public class Analyzes : UIDragging
    {
        [SerializeField] private Collider2D collider;
        [SerializeField] private TextMeshProUGUI text;

        private List<AnalyzesPlace> places = new List<AnalyzesPlace>();

        public string AnalyzesText => text.text;
        public Bounds Bounds => collider.bounds;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (Updating && collision.gameObject.TryGetComponent(out AnalyzesPlace place))
            {
                places.Add(place);
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (Updating && collision.gameObject.TryGetComponent(out AnalyzesPlace place))
            {
                places.Remove(place);
            }
        }

        protected override void MoveToDirection()
        {
            // Sets a velocity proportional to the gap to TargetPosition plus CenterOffset, so the
            // card slows as it closes in rather than jumping.
            Body.linearVelocity = Speed * (TargetPosition - Target.position + CenterOffset);
        }

        public void Push(Vector3 direction, float force)
        {
            // A direction longer than 1 is normalised and a shorter one is kept as is, so force
            // caps the speed; e.g. (0.5, 0) with force 4 gives speed 2.
            Body.linearVelocity = (direction.magnitude > 1f ? direction.normalized : direction) * force;
        }

        public void SetAnalyzesText(string value)
        {
            text.text = value;
        }
    }
}
