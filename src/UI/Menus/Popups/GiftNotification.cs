/*
 * Shows a timed message with gold and silver amounts and returns a task that completes when it
 * closes. Show resets the countdown and the task. Update counts down each frame, and at zero Hide
 * plays the close animation, completes the task and deactivates the object.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using ElteVan.Mimicry.Utility;
using TMPro;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class GiftNotification : SceneSingleton<GiftNotification>
    {
        [SerializeField]
        private TMP_Text messageText;

        [SerializeField]
        private TMP_Text goldText;
        
        [SerializeField]
        private TMP_Text silverText;

        [SerializeField]
        private float timeout = 4f;

        [SerializeField]
        private float closeAnimationDelay = 0.5f;

        private float timeLeft;

        private bool hidden;

        /// <summary>
        /// A new source is made on each Show; the task always finishes with true.
        /// </summary>
        private TaskCompletionSource<bool> promise = new TaskCompletionSource<bool>();

        public Task Show(string message, int gold, int silver)
        {
            this.messageText.text = message;
            this.goldText.text = gold.ToString();
            this.silverText.text = silver.ToString();
            
            this.timeLeft = this.timeout;
            this.hidden = false;
            this.promise = new TaskCompletionSource<bool>();
            this.gameObject.SetActive(true);
            return this.promise.Task;
        }

        private void Update()
        {
            // Once Hide has started, the countdown stops, so Hide is not started again while the
            // close animation plays.
            if (this.hidden)
                return;

            this.timeLeft -= Time.deltaTime;

            // With the default timeout of 4 seconds, the countdown reaches zero after about 4
            // seconds of frames.
            if (this.timeLeft <= 0f)
                this.Hide();
        }

        private async void Hide()
        {
            this.hidden = true;

            var animator = this.GetComponent<Animator>();
            
            // Without an Animator the popup closes at once, with no close delay.
            if (animator)
            {
                animator.SetTrigger("Close");
                await Task.Delay(TimeSpan.FromSeconds(this.closeAnimationDelay));
            }

            this.promise.SetResult(true);
            this.gameObject.SetActive(false);
        }
    }
}
