/*
 * Turns a text into a row of dot and dash objects, scrolls that row left over a fixed duration and
 * scores the player's presses against it. PlayTrack converts the text, builds the row, points the
 * tracker at the first object and starts a per-frame coroutine that moves the row and advances the
 * object under check. The tracker's events feed OnCheck and OnChecking, which count fails or raise
 * success events. The coroutine and these handlers share the object index, the fail count and the
 * stop flag. The track ends either when the duration elapses or when fails reach maxFailCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElteVan.Mimicry.MiniGames
{
    public class MorseTrack : MonoBehaviour
    {
        public enum MorseSymbols { Dot, Dash, Space }

        [Serializable]
        public struct MorzeCoding
        {
            public char Letter;
            public MorseSymbols[] MorseCode;
        }

        public event Action<bool> OnTrackEnd;
        public event Action<int> OnFail;
        public event Action<MorseSymbols> OnSuccessSegment;
        public event Action<MorseSymbols> OnCheckingStart;

        [SerializeField] private MorzeCoding[] morzeLetters;
        [SerializeField] private MorseTracker morseTracker;
        [SerializeField] private MorseTrackObject dotObject, dashObject;
        [SerializeField] private int maxFailCount = 3;

        private SOSGameData currentSosGameData;

        private MorseTrackObject[] morzeTrackObjects;

        private RectTransform trackRectTransform;

        private MorseSymbols[] currentCode;

        private Vector2 startTrackPos;

        private float currentTrackTime;
        /// <summary>
        /// Guards EndTrack so the end event fires once per play, even when both the fail limit and
        /// the timer reach it.
        /// </summary>
        private bool trackStoped = false;

        private int currentCheckingObjIndex;

        private Subscriptions subscriptions = new Subscriptions();
        private int currentFailCount = 0;

        private void Awake()
        {
            trackRectTransform = transform as RectTransform;
            startTrackPos = trackRectTransform.anchoredPosition;
        }

        private void OnEnable()
        {
            subscriptions.Add(new MorseTrackerSubscription(morseTracker, OnCheck, OnChecking));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        /// <summary>
        /// Stops playback, moves the row back to its start x (MoveTrack at time 0) and destroys the
        /// spawned symbols; the null check skips objects that are already destroyed.
        /// </summary>
        public void Reset()
        {
            StopAllCoroutines();
            MoveTrack(0f);

            foreach (var trackObject in morzeTrackObjects)
            {
                if(trackObject) Destroy(trackObject.gameObject);
            }

            morzeTrackObjects = Array.Empty<MorseTrackObject>();
            currentTrackTime = 0f;
            currentFailCount = 0;
        }

        public void PlayTrack(SOSGameData sosGameData)
        {
            currentSosGameData = sosGameData;
            currentCode = ConvertToMorse(sosGameData.TrackText);
            CreateTrack(currentCode);

            morseTracker.SetTracking(true);
            trackStoped = false;

            currentCheckingObjIndex = 0;
            morseTracker.SetCurrentTrackObj(morzeTrackObjects[currentCheckingObjIndex]);

            StartCoroutine(TrackPlaying());
        }

        /// <summary>
        /// Maps each character to its coded symbols, matching letters case-insensitively. A space
        /// becomes one Space symbol, and a character with no entry in morzeLetters adds nothing.
        /// The codes of consecutive letters are joined with no marker between them.
        /// </summary>
        private MorseSymbols[] ConvertToMorse(string value)
        {
            var list = new List<MorseSymbols>();
            for (int i = 0; i < value.Length; i++)
            {
                if(value[i] == ' ')
                {
                    list.Add(MorseSymbols.Space);
                    continue;
                }

                foreach (MorzeCoding morzeCoding in morzeLetters)
                {
                    var coding = morzeCoding;
                    if (string.Compare(coding.Letter.ToString(), value[i].ToString(), true) == 0)
                    {
                        list.AddRange(coding.MorseCode);
                        break;
                    }
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Lays symbols out left to right from x = 0 and sizes the track to the total width. With a
        /// dot 20 wide, SymbolSpaceLength 10 and WordSpaceLength 40, the sequence Dot, Space, Dash
        /// puts the dot at 0 and the dash at 70 (20 + 10 + 40). The width ends as 70 + dash width +
        /// 10.
        /// </summary>
        private void CreateTrack(MorseSymbols[] morseCode)
        {
            var list = new List<MorseTrackObject>();
            float totalWidth = 0f;
            for (int i = 0; i < morseCode.Length; i++)
            {
                if (morseCode[i] == MorseSymbols.Space)
                {
                    totalWidth += currentSosGameData.WordSpaceLength;
                    continue;
                }

                var symbolPrefab = morseCode[i] == MorseSymbols.Dot ? dotObject : dashObject;
                var symbol = Instantiate(symbolPrefab, transform);
                list.Add(symbol);

                symbol.RectTransform.anchoredPosition = new Vector2(totalWidth, 0f);
                totalWidth += symbol.RectTransform.sizeDelta.x + currentSosGameData.SymbolSpaceLength;
            }

            morzeTrackObjects = list.ToArray();

            trackRectTransform.sizeDelta = new Vector2(totalWidth, trackRectTransform.sizeDelta.y);
        }

        /// <summary>
        /// Moves the row linearly from its start x to minus its own width over TrackDuration. With
        /// a start x of 300, a width of 1200 and a duration of 10, the speed is (-1200 - 300) / 10
        /// = -150 per second, so x is -300 at 4 s and -1200 at 10 s.
        /// </summary>
        private void MoveTrack(float pastTime)
        {
            float speed = (-trackRectTransform.sizeDelta.x - startTrackPos.x) / currentSosGameData.TrackDuration;
            float position = startTrackPos.x + speed * pastTime;
            trackRectTransform.anchoredPosition = new Vector2(position, trackRectTransform.anchoredPosition.y);
        }

        /// <summary>
        /// Judges the object under check every frame. An unchecked object with no dash in progress
        /// fails as soon as CanSuccess rejects the tracker position. Once the tracker is more than
        /// the object's width plus Infelicity past it, a started but unchecked dash counts as a
        /// fail and checking moves to the next object.
        /// </summary>
        private void UpdateTrackerCheckObject()
        {
            if (currentCheckingObjIndex >= morzeTrackObjects.Length)
                return;

            var currentObj = morzeTrackObjects[currentCheckingObjIndex];
            var pointerDistance = currentObj.GetPointerNonAbsDistance(morseTracker.RectTransform.position);

            if (!currentObj.IsChecked && !currentObj.IsDashingStarted && !currentObj.CanSuccess(morseTracker.RectTransform.position))
            {
                CurrentObjFailed();
            }

            if (pointerDistance > currentObj.RectTransform.sizeDelta.x + currentSosGameData.Infelicity)
            {
                if (currentObj.IsDashingStarted && !currentObj.IsChecked)
                {
                    CurrentObjFailed();
                }
                
                NextCheckingObject();
            }
        }

        private IEnumerator TrackPlaying()
        {
            var wait = new WaitForEndOfFrame();

            currentTrackTime = 0f;
            // Time advances by frame time, so the loop runs until the elapsed time first exceeds
            // TrackDuration and then ends the track.
            while (currentTrackTime <= currentSosGameData.TrackDuration)
            {
                currentTrackTime += Time.deltaTime;
                MoveTrack(currentTrackTime);

                UpdateTrackerCheckObject();

                yield return wait;
            }
            EndTrack();
        }

        private void EndTrack()
        {
            if (trackStoped) return;

            morseTracker.SetTracking(false);
            trackStoped = true;

            StopAllCoroutines();
            // True means the full duration played; false means the fail limit stopped the track
            // early.
            OnTrackEnd?.Invoke(currentTrackTime >= currentSosGameData.TrackDuration);
        }

        private void UpdateFailCount()
        {
            currentFailCount++;
            OnFail?.Invoke(currentFailCount);

            if(currentFailCount >= maxFailCount)
            {
                EndTrack();
            }
        }

        private void NextCheckingObject()
        {
            currentCheckingObjIndex++;

            if (currentCheckingObjIndex >= morzeTrackObjects.Length)
                return;

            morseTracker.SetCurrentTrackObj(morzeTrackObjects[currentCheckingObjIndex]);
        }

        private void CurrentObjFailed()
        {
            morzeTrackObjects[currentCheckingObjIndex].SetChecked();
            morzeTrackObjects[currentCheckingObjIndex].SetResult(false);

            UpdateFailCount();
        }

        /// <summary>
        /// Ignores results once every object has passed, or when the current object is already
        /// judged. Otherwise a failed check adds a fail and a successful one raises
        /// OnSuccessSegment with the symbol type.
        /// </summary>
        private void OnCheck(bool isSuccess, MorseTrackObject morseObj)
        {
            if (currentCheckingObjIndex >= morzeTrackObjects.Length)
                return;

            if (morzeTrackObjects[currentCheckingObjIndex].IsChecked)
                return;

            if(!isSuccess)
                UpdateFailCount();
            else
                OnSuccessSegment?.Invoke(morseObj.MorseType);

            morseObj.SetChecked();
        }

        private void OnChecking(MorseTrackObject morseObj)
        {
            OnCheckingStart?.Invoke(morseObj.MorseType);
        }
    }
}
