// Stand-in for Rewired's touch controls (plain stand-in: visibility and interactability are kept, a
// pointer press fires onButtonDown).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rewired.ComponentControls
{
    public class TouchInteractable : MonoBehaviour
    {
        // Inspector
        [SerializeField] private Image _image;

        // Fields
        public bool visible { get; set; } = true;

        public bool interactable { get; set; } = true;

        public Image image => _image;
    }

    public class TouchButton : TouchInteractable, IPointerDownHandler
    {
        // Inspector
        public UnityEvent onButtonDown = new UnityEvent();

        // Fields
        private Vector3 defaultPosition;

        // Methods
        // Takes the current position as the one the button returns to.
        public void SetDefaultPosition()
        {
            defaultPosition = transform.localPosition;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (interactable)
            {
                onButtonDown.Invoke();
            }
        }
    }
}
