/*
 * A virtual stick for touch or mouse: pointer down starts tracking, and drag stores the latest
 * event. Each frame, Update maps that event's screen position into the container, clamps it to
 * maxLength, moves the handle and publishes NormalizedPoint with a length from 0 to 1. Pointer up
 * and every enable return the handle and the output to the center.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElteVan.Mimicry.MiniGames
{
    public class SpinJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        [SerializeField] private RectTransform container;
        [SerializeField] private RectTransform handle;
        [SerializeField, Range(0f, 1f)] private float stickDistance;
        
        private Vector2 point;
        private float maxLength;
        private bool _isTouching;
        private PointerEventData pointerEventData;
        private Camera currentCamera;
        
        public Vector2 NormalizedPoint {get; private set; }
        public bool IsTouching => _isTouching;
        
        private void Awake()
        {
            SetStickDistance();
        }

        private void OnEnable()
        {
            // Resets the stick on every enable; OnPointerUp does not read its argument, so null is
            // passed.
            OnPointerUp(null);
        }

        private void Update()
        {
            if (_isTouching && 
                RectTransformUtility.ScreenPointToLocalPointInRectangle(container, pointerEventData.position, currentCamera, out point))
            {
                point = Vector2.ClampMagnitude(point, maxLength); 
                handle.anchoredPosition = point;
                var normal = Mathf.InverseLerp(0, maxLength, point.magnitude);
                // Keeps the point's direction while its length becomes the fraction of maxLength
                // reached; with maxLength 100 and a point 50 out, the length is 0.5.
                NormalizedPoint = Vector2.ClampMagnitude(point, normal);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _isTouching = true;
            currentCamera = eventData.pressEventCamera;
            OnDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            pointerEventData = eventData;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _isTouching = false;
            NormalizedPoint = Vector2.zero;
            handle.anchoredPosition = Vector2.zero;
        }

        private void SetStickDistance()
        {
            // Half the container width minus half the handle width is how far the handle's center
            // can move while staying inside, scaled by stickDistance. Example: container 300,
            // handle 100 and stickDistance 0.5 give 50.
            maxLength = container.sizeDelta.x / 2 - handle.sizeDelta.x / 2;
            maxLength *= stickDistance;
        }

        private void OnValidate()
        {
            SetStickDistance();
        }
    }
}
