/*
 * Input and collision side of the trail game: relays pointer drags and 2D trigger hits on this
 * object as events, but only while Updating is on. Drag positions come from a 3D physics raycast
 * from the press camera, and when the ray hits nothing that drag event is dropped. The circle is
 * red during a drag and black otherwise, and SetPosition moves it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElteVan.Mimicry.MiniGames
{
    public class TrailGameView : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField] private SpriteRenderer circle;

        public event Action OnObstacleTouched;
        public event Action<TrailNode> OnNodeTouched;
        public event Action<Vector3> OnDragStarted;
        public event Action<Vector3> OnDragEnded;
        public event Action<Vector3> OnDragging;

        public bool Updating { get; private set; }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (Updating)
            {
                // A collider with a TrailNode counts as a node, and any other collider counts as
                // an obstacle.
                if (collision.gameObject.TryGetComponent(out TrailNode node))
                {
                    OnNodeTouched?.Invoke(node);
                }
                else
                {
                    OnObstacleTouched?.Invoke();
                }
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (Updating)
            {
                circle.color = Color.red;

                if (Raycast(eventData, out var hit))
                {
                    OnDragStarted?.Invoke(hit.point);
                }
            }
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if (Updating)
            {
                circle.color = Color.black;

                if (Raycast(eventData, out var hit))
                {
                    OnDragEnded?.Invoke(hit.point);
                }
            }
        }
        public void OnDrag(PointerEventData eventData)
        {
            if (Updating && Raycast(eventData, out var hit))
                OnDragging?.Invoke(hit.point);
        }

        public void ToDefault()
        {
            circle.color = Color.black;
        }
        public void SetUpdating(bool updating) => Updating = updating;
        public void SetPosition(Vector3 position) => circle.transform.position = position;

        private bool Raycast(PointerEventData eventData, out RaycastHit hit)
        {
            // This is the 3D physics raycast, so a 3D collider must lie under the pointer;
            // hit.point is the world position passed on.
            return Physics.Raycast(eventData.pressEventCamera.ScreenPointToRay(eventData.position), out hit);
        }
    }
}
