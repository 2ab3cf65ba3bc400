/*
 * Lets a UI box be dragged along its parent's X axis while its Y stays fixed. The drag is clamped
 * between fixed bounds and the neighbouring boxes, so a row of boxes can never overlap. Init must
 * run first: it records the reset position, the bounds and the neighbours, and until then the drag
 * handlers do nothing. Each drag step converts the pointer into parent-local space, adds the grab
 * offset and clamps the result. It then reports the movement delta through OnPositionChanged and
 * moves the box.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElteVan.Mimicry.MiniGames
{
    public class LevelBox : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private float moveSpeedDelta;
        
        /// <summary>
        /// Reset target, taken again from the current position on every Init.
        /// </summary>
        private Vector2 startPos;
        private LevelBox leftBox;
        private LevelBox rightBox;

        private bool isDragging;
        private float minX;
        private float maxX;

        /// <summary>
        /// Offset from the pointer to the box position, taken at drag start, so the grab point
        /// stays under the pointer and the box does not jump.
        /// </summary>
        private Vector3 centerOffset;
        private Vector2 prevPos;

        public event Action<Vector2> OnPositionChanged;

        public bool IsInit { get; private set; }
        public RectTransform RectTransform => transform as RectTransform;

        public void Reset() => RectTransform.anchoredPosition = startPos;
        public void Init(float minX, float maxX, LevelBox leftBox = null, LevelBox rightBox = null)
        {
            startPos = RectTransform.anchoredPosition;
            
            this.minX = minX;
            this.maxX = maxX;
            this.leftBox = leftBox;
            this.rightBox = rightBox;
            
            IsInit = true;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsInit)
                return;
            
            isDragging = true;
            prevPos = GetAnchoredPosition(eventData);
            centerOffset = RectTransform.anchoredPosition - prevPos;
        }
        public void OnDrag(PointerEventData eventData)
        {
            if (!isDragging)
                return;
            
            var pos = GetAnchoredPosition(eventData);
            TryMoveBox(pos);
            prevPos = pos;
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!IsInit)
                return;
            isDragging = false;
        }

        private void TryMoveBox(Vector2 pos)
        {
            if (!IsInit)
                return;

            // The code treats anchoredPosition.x as the box's left side and uses sizeDelta.x for
            // its right side, so the right bound is reduced by the box's own width. A neighbour
            // replaces the matching bound. Example: a right neighbour at x=160 and a width of 50
            // give maxX 110, so a pointer target of 130 is clamped to 110, and a box at 100
            // reports a delta of (10, 0).
            var minX = this.minX;
            var maxX = this.maxX - RectTransform.sizeDelta.x;
            if (leftBox)
                minX = leftBox.RectTransform.anchoredPosition.x + leftBox.RectTransform.sizeDelta.x;
            if (rightBox)
                maxX = rightBox.RectTransform.anchoredPosition.x - RectTransform.sizeDelta.x;
            
            var x = Mathf.Clamp(pos.x + centerOffset.x, minX, maxX);
            var newPos = new Vector2(x, RectTransform.anchoredPosition.y);
            // The delta is computed before the position is assigned, so listeners get this step's
            // movement, which is zero when the box is pinned at a bound.
            var delta = newPos - RectTransform.anchoredPosition;
            OnPositionChanged?.Invoke(delta);
            
            RectTransform.anchoredPosition = newPos;
        }
        private Vector3 GetAnchoredPosition(PointerEventData pointerEventData)
        {
            var viewport = RectTransform.parent as RectTransform;
            // Converts the screen point into the parent's local space, then shifts X by the
            // parent's offsetMin.x.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(RectTransform.parent as RectTransform, pointerEventData.position, pointerEventData.pressEventCamera, out var localPosition);
            return new Vector2(localPosition.x - viewport.offsetMin.x, localPosition.y);
        }
    }
}
