/*
 * Fits a sprite view into an obstacle slot with randomized looks. It parents itself to the slot
 * and scales to a random share of the slot's height while keeping the sprite's aspect ratio. It
 * then tilts and shifts vertically by random amounts and may mirror on either axis. GetSizeDelta
 * reports the resulting size, which the field uses to space the next obstacle.
 */
using ElteVan.Mimicry.Utility.Extensions;

using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class ObstacleView : MonoBehaviour
    {
        [SerializeField]
        [Range(0.01f, 0.99f)]
        private float minRatio = 0.75f;

        [SerializeField]
        private float maxAngle = 25f;

        [SerializeField]
        private float maxPositionOffset = 50f;

        [SerializeField]
        private bool flipX = true;

        [SerializeField]
        private bool flipY = true;

        [SerializeField]
        private Image image;

        [SerializeField]
        private RectTransform rectTransform;

        public void Initialize(RectTransform parent)
        {
            rectTransform.SetParent(parent);

            rectTransform.anchoredPosition = Vector3.zero;
            rectTransform.localScale = Vector3.one;

            var size = image.sprite;
            var imageRatio = size.rect.width / size.rect.height;

            // Example: slot height 200 with minRatio 0.75 gives a height from 150 to 200; a 100 by
            // 50 sprite then makes the width twice that height.
            var height = parent.sizeDelta.y * Random.Range(minRatio, 1);
            var width = height * imageRatio;

            var angle = Random.Range(0f, maxAngle);
            var offsetY = Random.Range(0f, maxPositionOffset);

            if(Random.Range(0, 2) == 0)
            {
                angle *= -1;
            }

            if(Random.Range(0, 2) == 0)
            {
                offsetY *= -1;
            }

            var parentHeight = parent.sizeDelta.y;

            rectTransform.localRotation = Quaternion.Euler(0f, 0f, angle);
            rectTransform.anchoredPosition = rectTransform.anchoredPosition.AddY(offsetY);
            // Width over parentHeight*imageRatio equals height over parentHeight, so both axes get
            // the same factor, for example 0.8 for height 160 in a slot of 200.
            rectTransform.localScale = new Vector2(width / (parentHeight * imageRatio), height / parentHeight);

            if (flipX && Random.Range(0, 2) == 0)
            {
                rectTransform.localScale = rectTransform.localScale.FlipX();
            }

            if(flipY && Random.Range(0, 2) == 0)
            {
                rectTransform.localScale = rectTransform.localScale.FlipY();
            }
        }

        public Vector2 GetSizeDelta()
        {
            var delta = rectTransform.sizeDelta;
            var scale = rectTransform.localScale;

            // Taking absolute scale values keeps mirrored views from reporting a negative size.
            return new Vector2(delta.x * Mathf.Abs(scale.x), delta.y * Mathf.Abs(scale.y));
        }
    }
}
