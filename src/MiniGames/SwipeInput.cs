/*
 * Turns drags on a UI graphic into a smoothed Direction vector. Each drag event blends Direction
 * toward the pointer's movement since the previous event times sensetivity, and on frames without
 * a drag event Direction decays toward zero. Ending the drag zeroes it at once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class SwipeInput : Graphic, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        public event Action OnStartInput;
        public event Action OnStopInput;

        public Vector2 Direction { get; private set; }

        [SerializeField]
        private float sensetivity;

        [SerializeField]
        private float smooth;

        private Vector2 endPosition;
        private Vector2 currentPosition;

        private bool isPressed;
        private bool isDragged;

        private void Update()
        {
            if(isDragged == false && Direction != Vector2.zero)
            {
                Direction = Vector2.Lerp(Direction, Vector2.zero, smooth * Time.deltaTime);
            }

            // Reset every frame, so Direction holds only on frames that had a drag event; a
            // pointer held still lets it decay.
            isDragged = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A second begin is ignored until the current drag has ended.
            if(isPressed == false)
            {
                currentPosition = eventData.position;
                endPosition = eventData.position;

                OnStartInput?.Invoke();

                isPressed = true;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (isPressed)
            {
                Direction = Vector2.zero;
                isPressed = false;

                OnStopInput?.Invoke();
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isPressed)
            {
                isDragged = true;
                currentPosition = eventData.position;

                if (currentPosition != endPosition)
                {
                    // endPosition moves to this event's position, so each step uses only the
                    // movement since the last drag event, not since the drag began.
                    Direction = Vector2.Lerp(Direction, (currentPosition - endPosition) * sensetivity, smooth * Time.deltaTime);
                    endPosition = eventData.position;
                }
            }
        }
    }
}
