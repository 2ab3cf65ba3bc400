/*
 * Target area for plants. It tests overlap with a plant's collider bounds, shows the icon of the
 * plant to collect, and animates an accepted plant into the centre of its collider.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using ElteVan.Mimicry.Utility;

namespace ElteVan.Mimicry.MiniGames
{
    public class PlantsPlace : MonoBehaviour
    {
        [SerializeField] private Collider2D collider;
        [SerializeField] private float grabDuration;
        [SerializeField] private Transform grabPoint;
        [SerializeField] private Image plantIcon;

        public Vector3 ColliderCenter => collider.bounds.center;

        public System.Collections.IEnumerator GrabElement(Plant element)
        {
            element.transform.SetParent(grabPoint);
            // Read after reparenting; transform.position is in world space, so the start point is
            // still the plant's current world position.
            Vector3 startPosition = element.transform.position;
            // The collider centre is read on every step, so the plant ends at the place's current
            // centre even if the place moves.
            yield return ProgressAnimation.Progress(x => element.transform.position = Vector3.Lerp(startPosition, ColliderCenter, x), 0f, 1f, grabDuration);
        }

        public bool IsPlantCollide(Plant plant)
        {
            // Bounds are axis-aligned boxes, so a rotated plant is tested by its enclosing box.
            return collider.bounds.Intersects(plant.Bounds);
        }

        public void SetPlantIcon(Sprite sprite)
        {
            plantIcon.sprite = sprite;
        }
    }
}
