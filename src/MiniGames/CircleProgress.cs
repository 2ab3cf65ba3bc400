using System;
using System.Collections;
using ElteVan.Mimicry.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    /// <summary>
    /// A radial scan ring: fills while a scan runs, drains when it stops and ends with a tick or
    /// a cross.
    /// </summary>
    public class CircleProgress : MonoBehaviour
    {
        // Inspector

        [SerializeField]
        private Image ring;

        [SerializeField]
        private Animator scanAnimator;

        [SerializeField]
        private GameObject successIcon;

        [SerializeField]
        private GameObject failIcon;

        [SerializeField]
        private float completeDuration = 0.5f;

        // Methods

        public void ClearProgress()
        {
            ring.fillAmount = 0f;
            successIcon.SetActive(false);
            failIcon.SetActive(false);
        }

        public void SetActiveAnimation(bool active)
        {
            scanAnimator.enabled = active;
        }

        /// <summary>
        /// Fills the ring from empty to full over the given seconds, passing each step's 0..1
        /// value on.
        /// </summary>
        public IEnumerator StartProgress(Action<float> on01, float seconds)
        {
            SetActiveAnimation(true);
            yield return ProgressAnimation.Progress(x =>
            {
                ring.fillAmount = x;
                on01?.Invoke(x);
            }, 0f, 1f, seconds);
        }

        public IEnumerator RemoveProgress(float seconds)
        {
            yield return ProgressAnimation.Progress(x => ring.fillAmount = x, ring.fillAmount, 0f, seconds);
            SetActiveAnimation(false);
        }

        public IEnumerator StartCompleteAnimation(bool success)
        {
            var icon = success ? successIcon : failIcon;
            icon.SetActive(true);
            yield return ProgressAnimation.Progress(x => icon.transform.localScale = Vector3.one * x, 0f, 1f, completeDuration);
        }
    }
}
