/*
 * Turns horizontal pointer drags into a tape position between 0 and 1, with momentum. The drag
 * handlers only record the pointer. While input is on, Update adds each frame's horizontal pointer
 * movement to a clamped velocity and advances the slide value. When not dragging and SlideToStart
 * is set, Update accelerates the tape back toward its start value instead. The slide value scrolls
 * the tape texture, and Speed reports how far it moved this frame. Drags have no effect until
 * StartInput is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class Tape : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
    {
        [SerializeField] private RectTransform tapeRect;
        [SerializeField] private RawImage tapeImage;
        [SerializeField] private float swipeSpeed;
        [SerializeField] private float decreaseVelocity;
        [SerializeField] private float maxSlideValue;
        [SerializeField] private float maxVelocity;
        [SerializeField] private float minSwipe;
        private PointerEventData pointerEventData;
        private float prevPoint;
        private float startValue;
        private float velocity;
        private float inputValue;
        private bool isDrag;
        /// <summary>
        /// Gates both Update and the drag handlers; StartInput turns it on and StopInput turns it
        /// off.
        /// </summary>
        private bool inputUpdated;

        public float Speed { get; private set; }
        public float SlideValue { get; private set; }
        public bool SlideToStart { get; set; }

        private void Update()
        {
            if (inputUpdated)
            {
                var prevValue = SlideValue;
                if (isDrag)
                {
                    // The drag input is the pointer's movement in x since the last sampled point.
                    inputValue = (pointerEventData.position.x - prevPoint);
                    // A frame with less than minSwipe of movement ends the drag, so holding still
                    // stops dragging until a new drag begins. The early return also skips this
                    // frame's Speed update.
                    if (Mathf.Abs(inputValue) < minSwipe)
                    {
                        isDrag = false;
                        inputValue = 0;
                        return;
                    }
                    // Input accumulates into velocity, clamped to plus or minus maxVelocity, so
                    // the momentum built while dragging carries into the return motion.
                    velocity = Mathf.Clamp(velocity + inputValue, -maxVelocity, maxVelocity);
                    SetSlideValue(SlideValue + velocity * Time.deltaTime * swipeSpeed);
                    prevPoint = pointerEventData.position.x;
                }

                if (isDrag == false && SlideToStart)
                {
                    var prevViewDelta = startValue - SlideValue;
                    // Only the sign of the gap matters. Each frame, velocity shifts toward
                    // startValue by decreaseVelocity times deltaTime, so the tape accelerates back
                    // rather than easing in. At the start itself, Mathf.Sign(0) is 1.
                    prevViewDelta = Mathf.Sign(prevViewDelta) * Time.deltaTime * -decreaseVelocity;
                    velocity = Mathf.Clamp(velocity - prevViewDelta, -maxVelocity, maxVelocity);
                    // Unlike the drag step, this step is not multiplied by swipeSpeed.
                    SetSlideValue(SlideValue + velocity * Time.deltaTime);
                }
                // Speed is positive when the value fell this frame; going from 0.50 to 0.48 gives
                // 0.02.
                Speed = prevValue - SlideValue;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (inputUpdated == false)
            {
                return;
            }
            isDrag = true;
            var prevViewDelta = startValue - SlideValue;
            pointerEventData = eventData;
            // Offsetting prevPoint by minSwipe means a still pointer reads exactly minSwipe on the
            // first frame. That passes the minSwipe check, and velocity is nudged away from the
            // start.
            prevPoint = eventData.position.x + Mathf.Sign(prevViewDelta) * minSwipe;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (inputUpdated == false)
            {
                return;
            }
            pointerEventData = eventData;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (inputUpdated == false)
            {
                return;
            }
            isDrag = false;
            inputValue = 0;
            // Zeroed at release; Update recomputes Speed on the next frame.
            Speed = 0;
            pointerEventData = eventData;
        }

        public void SetSlideValue(float value)
        {
            SlideValue = Mathf.Clamp01(value);
            UpdateTextureRect();
        }
        
        public void SetSlideToStart(float value)
        {
            SlideToStart = true;
            startValue = value;
        }

        public void StopInput()
        {
            pointerEventData = null;
            inputUpdated = false;
            isDrag = false;
            Speed = 0;
        }
        
        public void StartInput()
        {
            inputUpdated = true;
            isDrag = false;
            inputValue = 0;
            velocity = 0;
            prevPoint = 0;
            Speed = 0;
        }

        private void UpdateTextureRect()
        {
            // Shifts the uv x offset by -SlideValue times maxSlideValue and keeps the rect's other
            // values; 0.5 with maxSlideValue 2 gives -1.
            tapeImage.uvRect = new Rect(-SlideValue * maxSlideValue, tapeImage.uvRect.y,
                tapeImage.uvRect.width, tapeImage.uvRect.height);
        }
    }
}
