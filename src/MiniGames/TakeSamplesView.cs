/*
 * Shows the sample game's progress: a "count|total" counter and collected-slot images that start
 * at full saturation and lose it as samples arrive. GrabSample flies one shared mockup from the
 * sample's position to slot index, resizing it from the sample's size to the slot's. It then
 * desaturates that slot and hides the mockup.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class TakeSamplesView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI counterText;
        [SerializeField] private DetectedCellView sampleMockup;
        [SerializeField] private DetectedCellView[] collectedImages;
        
        [SerializeField] private float scaleSpeed = 1;
        [SerializeField] private float grabSpeed = 1;

        public void ToDefault()
        {
            foreach (var img in collectedImages)
                img.SetSaturation(1);

            sampleMockup.SetActive(false);
            SetSamplesCounter(0);
        }

        public void SetSamplesCounter(int count)
        {
            // The total is the number of slot images, not the level's sample count.
            var value = $"{count}|{collectedImages.Length}";
            counterText.SetText(value);
        }
        
        public IEnumerator GrabSample(LevelSample sample, int index)
        {
            sampleMockup.SetActive(true);
            sampleMockup.transform.position = sample.transform.position;

            // index must lie within collectedImages.
            var currentCollected = collectedImages[index];
            
            var startPosition = sampleMockup.transform.position;
            var targetPosition = currentCollected.transform.position;

            var startSize = sample.SizeDelta;
            var targetSize = currentCollected.SizeDelta;
            
            // Position and size are both interpolated with the same 0-to-1 progress value.
            yield return Utility.ProgressAnimation.Progress((x) =>
            {
                sampleMockup.transform.position = Vector3.Lerp(startPosition, targetPosition, x);
                sampleMockup.SetSizeDelta(Vector2.Lerp(startSize, targetSize, x));
            }, 0, 1, grabSpeed);
            
            currentCollected.SetSaturation(0);
            sampleMockup.SetActive(false);
        }
    }
}
