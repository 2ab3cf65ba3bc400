/*
 * A clickable sample. On its first pointer press it marks itself checked, raises
 * OnLevelSampleChecked with itself and hides its GameObject; Reset clears the flag and shows it
 * again.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElteVan.Mimicry.MiniGames
{
    [RequireComponent(typeof(RectTransform))]
    public class LevelSample : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] private RectTransform rectTransform;
        
        public event Action<LevelSample> OnLevelSampleChecked;
        
        public RectTransform RectTransform => rectTransform;
        public Vector2 SizeDelta => rectTransform.sizeDelta;
        public bool IsChecked { get; private set; }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (IsChecked)
                return;
            
            IsChecked = true;
            // The event fires before the object is hidden, so handlers run while it is still
            // active.
            OnLevelSampleChecked?.Invoke(this);
            gameObject.SetActive(false);
        }
        public void Reset()
        {
            IsChecked = false;
            gameObject.SetActive(true);
        }
    }
}
