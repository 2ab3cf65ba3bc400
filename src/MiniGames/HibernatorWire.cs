/*
 * Draggable wire end in a UI canvas. While input is on, a pointer press starts a drag, dragging
 * stretches the wire line toward the pointer, and releasing raises EndDrag with the pointer
 * position so the game can test it against the partner wire. The game sets Id and colour when it
 * pairs wires.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class HibernatorWire : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        [SerializeField] private Image wireStartImage;
        [SerializeField] private Image wireLineImage;
        [SerializeField] private Image lampImage;
        [SerializeField] private RectTransform wireLine;
        [SerializeField] private RectTransform anchorPoint;
        /// <summary>
        /// When false, pointer events are ignored; the game turns it off once the wire is
        /// connected.
        /// </summary>
        private bool input;
        private bool drag = false;
        
        public RectTransform AnchorPoint => anchorPoint;
        
        public event Action<Vector3> EndDrag;
        public int Id { get; private set; }


        public void Initialize(int id)
        {
            Id = id;
        }

        public void SetColor(Color color)
        {
            wireLineImage.color = color;
            lampImage.color = color;
        }

        public void SetInput( bool value )
        {
            input = value;
        }

        public void SetWireToPoint( Vector3 point )
        {
            UpdateLine(point);
        }

        public void SetWireToStartPoint()
        {
            UpdateLine(wireStartImage.transform.position);
        }
        
        public void OnPointerDown( PointerEventData eventData )
        {
            if ( input )
            {
                drag = true;
            }
        }

        public void OnDrag( PointerEventData eventData )
        {
            if (input && drag)
            {
                UpdateLine(eventData.position);
            }
        }

        public void OnPointerUp( PointerEventData eventData )
        {
            if ( input )
            {
                // Fires whenever input is on, even if no drag began on this wire.
                EndDrag?.Invoke(eventData.position);
                drag = false;
            }
        }

        /// <summary>
        /// Points the line's right axis at the target and sets its width to the distance divided by
        /// the canvas scale factor; a distance of 300 pixels at scale 1.5 gives a width of 200.
        /// </summary>
        private void UpdateLine( Vector2 position )
        {
            Vector2 dir = position - (Vector2) wireLine.position;
            wireLine.right = dir;
            wireLine.sizeDelta = new Vector2(dir.magnitude / wireStartImage.canvas.scaleFactor, wireLine.sizeDelta.y);
        }
    }
}
