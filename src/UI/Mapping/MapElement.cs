/*
 * Exposes one UI element's id, placement, size, scale and transparency as properties over its
 * RectTransform, CanvasGroup and Image. Loaders and editors can then read and write them without
 * touching those components. Alpha goes through the CanvasGroup when one is assigned and otherwise
 * through the Image colour.
 */
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class MapElement : MonoBehaviour, IMapElement
    {
        [SerializeField]
        private RectTransform rectTransform;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private Image image;

        /// <summary>
        /// The field: target serializes the auto-property's backing field, so Id is saved with the
        /// component and editable in the inspector.
        /// </summary>
        [field: SerializeField]
        public string Id { get; set; }
        public Rect Rect => rectTransform.rect;

        public Vector3 Position
        {
            // World-space position, not anchoredPosition.
            get => rectTransform.position;
            set => rectTransform.position = value;
        }

        /// <summary>
        /// Anchors and offsets are Vector2 on RectTransform, so these Vector3 properties return z =
        /// 0 and drop z on write.
        /// </summary>
        public Vector3 AnchorMin
        {
            get => rectTransform.anchorMin;
            set => rectTransform.anchorMin = value;
        }

        public Vector3 OffsetMin
        {
            get => rectTransform.offsetMin;
            set => rectTransform.offsetMin = value;
        }

        public Vector3 OffsetMax
        {
            get => rectTransform.offsetMax;
            set => rectTransform.offsetMax = value;
        }

        public Vector3 AnchorMax
        {
            get => rectTransform.anchorMax;
            set => rectTransform.anchorMax = value;
        }

        public Vector2 Size
        {
            get => rectTransform.sizeDelta;
            set => rectTransform.sizeDelta = value;
        }

        public Vector2 Scale
        {
            get => rectTransform.localScale;
            set => rectTransform.localScale = value;
        }

        public float Alpha
        {
            get => canvasGroup != null ? canvasGroup.alpha : image.color.a;
            set
            {
                if (canvasGroup != null)
                    canvasGroup.alpha = value;
                else
                    image.color = image.color.SetAlphaChannel(value);
            }
        }
    }
}
