/*
 * Shows a timed text message and returns a task that completes when it disappears. Show sets the
 * text, restarts the countdown from timeout and makes a fresh task. Update subtracts frame time
 * until zero and then calls Hide. Hide stops the countdown, plays the Animator's Close trigger
 * when an Animator is present, waits closeAnimationDelay, completes the task and deactivates the
 * object.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class InviteNotification : SceneSingleton<InviteNotification>
    {
        [SerializeField]
        private TMP_Text messageText;

        [SerializeField]
        private float timeout = 4f;

        [SerializeField]
        private float closeAnimationDelay = 0.5f;

        private float timeLeft;

        private bool hidden;

        private TaskCompletionSource<bool> promise = new TaskCompletionSource<bool>();

        public Task Show(string message)
        {
            this.messageText.text = message;

            this.timeLeft = this.timeout;
            this.hidden = false;
            this.promise = new TaskCompletionSource<bool>();
            this.gameObject.SetActive(true);
            return this.promise.Task;
        }

        private void Update()
        {
            // After Hide begins, frames stop counting down, so the timer cannot start a second
            // Hide.
            if (this.hidden)
                return;

            this.timeLeft -= Time.deltaTime;

            if (this.timeLeft <= 0f)
                this.Hide();
        }

        private async void Hide()
        {
            this.hidden = true;

            var animator = this.GetComponent<Animator>();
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
