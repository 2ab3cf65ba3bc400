/*
 * Drives the scan game's UI: the circular progress, the result pop-up, the counter text and the
 * animated cell that flies into a collection slot. Its coroutines wrap the progress and pop-up
 * animations so the game and its animation helper can yield on them.
 */
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using System.Collections;
using TMPro;
using UnityEngine;


namespace ElteVan.Mimicry.MiniGames
{
    public class SearchingGameView : MonoBehaviour
    {
        [SerializeField] private CircleProgress progress;
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private TextMeshProUGUI counter;
        [SerializeField] private DetectedCellView infectedCellMockup;
        [SerializeField] private DetectedCellView[] collectedImages;
        [SerializeField] private float scaleSpeed = 1f;
        [SerializeField] private float grabSpeed = 1f;

        /// <summary>
        /// Collection slots are set to saturation 1, the same value an inactive infected cell gets,
        /// until a grab sets a slot to 0.
        /// </summary>
        public void ToDefault()
        {
            popUp.Hide();
            popUp.ClearProgress();

            progress.transform.localScale = Vector3.zero;
            progress.ClearProgress();

            infectedCellMockup.SetActive(false);

            foreach(DetectedCellView cell in collectedImages)
            {
                cell.SetSaturation(1f);
            }
        }

        public void SetCounter(int count, int max)
        {
            // Clamps and logs instead of throwing; SetCounter(5, 4) shows "4|4".
            if (count > max)
            {
                count = max;
                Debug.LogError("Count cant be greater than max value");
            }

            counter.text = string.Format("{0}|{1}", count, max);
        }

        /// <summary>
        /// Moves the mockup from the cell to slot index while its saturation goes from 1 to 0 and
        /// its size blends from the cell's size to the slot's. At the end the slot shows saturation
        /// 0 and the mockup is hidden. index must be below the number of collectedImages.
        /// </summary>
        public IEnumerator GrabCell(InfectedCell cell, int index)
        {
            infectedCellMockup.SetActive(true);
            infectedCellMockup.transform.position = cell.transform.position;

            var currentCollected = collectedImages[index];

            Vector3 startPosition = infectedCellMockup.transform.position;
            Vector3 targetPosition = currentCollected.transform.position;

            Vector3 startSize = cell.SizeDelta;
            Vector3 targetSize = currentCollected.SizeDelta;

            yield return ProgressAnimation.Progress(x =>
            {
                infectedCellMockup.transform.position = Vector3.Lerp(startPosition, targetPosition, x);
                infectedCellMockup.SetSaturation(1f - x);
                infectedCellMockup.SetSizeDelta(Vector2.Lerp(startSize, targetSize, x));
            }, 0f, 1f, grabSpeed);

            currentCollected.SetSaturation(0f);
            infectedCellMockup.SetActive(false);
        }

        /// <summary>
        /// Show and Hide both start from the current scale, so a show cut short at 0.4 is hidden
        /// from 0.4 rather than from 1.
        /// </summary>
        public IEnumerator Show()
        {
            yield return SetScale(progress.transform.localScale.x, 1f);
        }

        public IEnumerator Hide()
        {
            yield return SetScale(progress.transform.localScale.x, 0f);
        }

        public IEnumerator RemoveProgress()
        {
            yield return progress.RemoveProgress(0.5f);
        }

        public IEnumerator StartProgress(System.Action<float> action, float duration)
        {
            yield return progress.StartProgress(action, duration);
        }

        public IEnumerator StartCompleteAnimation(bool completed)
        {
            yield return progress.StartCompleteAnimation(completed);
            progress.SetActiveAnimation(false);
        }

        public IEnumerator ExitAnimation(I2.Loc.LocalizedString term)
        {
            popUp.SetLocalize(term);
            yield return popUp.FadeIn();

            yield return popUp.StartCompleteAnimation(true);
        }

        private IEnumerator SetScale(float startScale, float targetScale)
        {
            yield return ProgressAnimation.ProgressBySpeed(x =>
            {
                progress.transform.localScale = Vector3.one * x;
            }, startScale, targetScale, scaleSpeed);
        }
    }
}
