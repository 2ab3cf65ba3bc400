/*
 * Represents one symbol segment of a Morse track as a UI rectangle and measures how far the
 * pointer is from its pivot along the local x axis. Callers use its distance tests to decide when
 * the segment starts filling, is checked, and succeeds or fails. Progress is shown by filling an
 * image in proportion to the pointer's distance. A running fill coroutine keeps going until
 * StopDashing is called, which SetChecked and SetResult both do.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    [RequireComponent(typeof(RectTransform))]
    public class MorseTrackObject : MonoBehaviour
    {
        [SerializeField] private MorseTrack.MorseSymbols morseType;
        [SerializeField] private Color successColor;
        [SerializeField] private Color failColor;
        /// <summary>
        /// Percentages of the segment width from 0 to 100; for example, a 200-unit wide segment
        /// with minCheckedZone 10 gives a 20-unit threshold.
        /// </summary>
        [SerializeField, Range(0, 100)] private int minCheckedZone;
        [SerializeField, Range(0, 100)] private int maxCheckedZone;
        [SerializeField] private Image progressionImage;
        
        private bool isDashing;

        public MorseTrack.MorseSymbols MorseType => morseType;
        public bool IsChecked { get; private set; }
        public bool IsSuccess { get; private set; }
        public bool IsDashingStarted { get; private set; }
        public RectTransform RectTransform => transform as RectTransform;
        
        
        public void SetChecked()
        {
            IsChecked = true;
            StopDashing();
        }
        
        public void SetResult(bool isSuccess)
        {
            IsSuccess = isSuccess;
            StopDashing();
            
            progressionImage.color = isSuccess ? successColor : failColor;
            progressionImage.fillAmount = 1;
        }
        
        public float GetPointerDistance(Vector3 pointerPos)
        {
            // Passing default as the camera treats the point as belonging to a Screen Space
            // Overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                RectTransform, pointerPos, default, out var localPoint);

            return Mathf.Abs(localPoint.x);
        }
        
        public float GetPointerNonAbsDistance(Vector3 pointerPos)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                RectTransform, pointerPos, default, out var localPoint);

            return localPoint.x;
        }
        public bool CanSuccessRightNow(Vector3 pointerPos)
        {
            // True once the pointer is farther than maxCheckedZone percent of the width from the
            // pivot on either side, and the segment is not yet checked.
            return GetPointerDistance(pointerPos) > RectTransform.sizeDelta.x * (maxCheckedZone / 100f) && !IsChecked; 
        }
        
        public bool CanSuccess(Vector3 pointerPos)
        {
            // Uses the signed x, so any point left of the pivot passes whatever its distance; only
            // points to the right are limited to minCheckedZone percent.
            return GetPointerNonAbsDistance(pointerPos) < RectTransform.sizeDelta.x * (minCheckedZone / 100f) && !IsChecked;
        }
        
        /// <summary>
        /// Starts the fill only when the pointer is close enough to the pivot, measured
        /// horizontally in local units, and only once at a time.
        /// </summary>
        public bool TryStartDashing(Vector3 pointerPos)
        {
            var pointerDistance = GetPointerDistance(pointerPos);
            if (IsChecked || isDashing || pointerDistance > RectTransform.sizeDelta.x * (minCheckedZone / 100f))
            {
                return false;
            }
            
            StartCoroutine(DashingAnimation(pointerPos));
            return true;
        }

        public void StopDashing()
        {
            // Stopping the coroutine cuts the loop off before its last line, so isDashing stays
            // true and a later TryStartDashing on this object returns false.
            StopAllCoroutines();
        }

        private IEnumerator DashingAnimation(Vector3 pointerPos)
        {
            isDashing = true;
            IsDashingStarted = true;
            var wait = new WaitForEndOfFrame();
            // The pointer position is captured once when the fill starts, so the distance changes
            // only if the segment's rect moves relative to that point. Example: width 200 and
            // distance 50 give a fill of 0.25.
            var maxValue = RectTransform.sizeDelta.x;
            
            while (isDashing) {
                progressionImage.fillAmount = GetPointerDistance(pointerPos) / maxValue;
                yield return wait; 
            }
            
            isDashing = false;
        }
    }
}
