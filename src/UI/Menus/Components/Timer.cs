/*
 * Counts down to a fixed UTC end time. StartTimer records the end and the format and draws the
 * full span at once, and Update redraws what remains every frame while running. At zero it stops,
 * shows zero and fires onTimerExpired; StopTimer freezes the shown value without firing.
 */
using System;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    /// <summary>
    /// Counts a span down on real time in a text and fires onTimerExpired once it reaches zero.
    /// </summary>
    public class Timer : MonoBehaviour
    {
        // Inspector

        [SerializeField] private TMP_Text text;

        public UnityEvent onTimerExpired = new UnityEvent();

        // Fields

        private DateTime endTime;
        private TimerFormat format;
        private bool running;

        // Methods

        public void StartTimer(TimeSpan duration, TimerFormat format)
        {
            // Wall-clock time, so the countdown ignores Time.timeScale and slow frames: a 90 s
            // span ends 90 real seconds later.
            endTime = DateTime.UtcNow + duration;
            this.format = format;
            running = true;
            UpdateText(duration);
        }

        public void StopTimer()
        {
            running = false;
        }

        private void Update()
        {
            if (!running)
            {
                return;
            }

            var remains = endTime - DateTime.UtcNow;
            if (remains > TimeSpan.Zero)
            {
                UpdateText(remains);
                return;
            }

            // Cleared before the event is invoked, so it fires once per start, and a listener may
            // call StartTimer again to restart.
            running = false;
            UpdateText(TimeSpan.Zero);
            onTimerExpired.Invoke();
        }

        private void UpdateText(TimeSpan remains)
        {
            // A negative duration from StartTimer shows as zero until the next Update fires the
            // event.
            if (remains < TimeSpan.Zero)
            {
                remains = TimeSpan.Zero;
            }

            text.text = format == TimerFormat.PremiumTimer ? remains.ToSeasonTimerString() : remains.ToTimerString();
        }
    }
}
