/*
 * Receives pointer presses and releases while tracking is on and judges them against the symbol
 * that MorseTrack has set as current. A press that starts a dash raises OnChecking. A press that
 * cannot start one marks the symbol failed and raises OnCheck with false. On release, the symbol
 * succeeds if CanSuccessRightNow accepts the tracker point; otherwise a started, unchecked dash
 * fails.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;


namespace ElteVan.Mimicry.MiniGames
{
    public class MorseTracker : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private RectTransform trackerPoint;

        private MorseTrackObject currentTrackObj;

        private bool isTracking;

        public RectTransform RectTransform => trackerPoint;

        public event Action<bool, MorseTrackObject> OnCheck;
        public event Action<MorseTrackObject> OnChecking;

        public void SetTracking(bool value) 
        {
            isTracking = value;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // MorseTrack turns tracking on in PlayTrack and off in EndTrack, so presses outside a
            // running track do nothing.
            if (!isTracking) return;

            if(currentTrackObj)
            {
                if (currentTrackObj.TryStartDashing(trackerPoint.position))
                {
                    OnChecking?.Invoke(currentTrackObj);
                    return;
                }
                else
                {
                    currentTrackObj.SetResult(false);
                    OnCheck?.Invoke(false, currentTrackObj);
                }
                return;
            }

            OnCheck?.Invoke(false, currentTrackObj);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!isTracking) return;

            if (currentTrackObj)
            {
                if(currentTrackObj.CanSuccessRightNow(trackerPoint.position))
                {
                    currentTrackObj.SetResult(true);
                    OnCheck?.Invoke(true, currentTrackObj);
                }
                else if (!currentTrackObj.IsChecked && currentTrackObj.IsDashingStarted)
                {
                    currentTrackObj.SetResult(false);
                    OnCheck?.Invoke(false, currentTrackObj);
                }
            }
        }

        public void SetCurrentTrackObj(MorseTrackObject morseTrackObject)
        {
            currentTrackObj = morseTrackObject;
        }
    }
}
