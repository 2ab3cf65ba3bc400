/*
 * Shows a timed message and returns a task that completes after it closes. Each Show replaces the
 * text, the countdown and the task. Update lowers timeLeft each frame, and when it reaches zero,
 * Hide plays the close animation when an Animator is present, waits for it, resolves the task and
 * deactivates the object.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class KickNotification : SceneSingleton<KickNotification>
    {
        [SerializeField]
        private TMP_Text messageText;

        [SerializeField]
        private float timeout = 5f;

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
            // Once hiding has begun, the countdown stops, so Hide runs once per Show.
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
