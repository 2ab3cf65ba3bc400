/*
 * Exposes a UI element's RectTransform and UIEffect so callers can show or hide it, resize it and
 * set the effect factor that they treat as saturation.
 */
using UnityEngine;
using Coffee.UIEffects;


namespace ElteVan.Mimicry.MiniGames
{
    public class DetectedCellView : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private UIEffect uIEffect;

        public RectTransform RectTransform => rectTransform;

        public Vector2 SizeDelta => rectTransform.sizeDelta;

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void SetSaturation(float value)
        {
            // The value goes into the UIEffect factor as given, with no clamping.
            uIEffect.effectFactor = value;
        }

        public void SetSizeDelta(Vector2 sizeDelta)
        {
            rectTransform.sizeDelta = sizeDelta;
        }
    }
}
