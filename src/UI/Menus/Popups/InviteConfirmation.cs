/*
 * Asks the player to accept or decline an invite, showing a message, an icon and a countdown
 * slider. Confirm fills in the content, resets the timer, makes a fresh task and shows the popup.
 * The positive button resolves true and the negative one false. Letting the timer run out also
 * resolves false. Hide plays the close animation before completing the task and deactivating the
 * popup.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class InviteConfirmation : SceneSingleton<InviteConfirmation>
    {
        [SerializeField]
        private float timeout = 5f;

        [SerializeField]
        private float closeAnimationDelay = 0.5f;

        [SerializeField]
        private Image iconImage;

        [SerializeField]
        private TMP_Text descriptionText;

        [SerializeField]
        private Button positiveButton;

        [SerializeField]
        private Button negativeButton;

        [SerializeField]
        private Slider timeoutSlider;

        private float timeLeft;

        private bool hidden;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private TaskCompletionSource<bool> promise = new TaskCompletionSource<bool>();

        /// <summary>
        /// The buttons are wired only while the popup is enabled and are unwired in OnDisable.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();

            this.subscriptions
                .Add(
                    this.positiveButton.onClick.Subscribe(
                        () => this.Hide(true)
                    )
                )
                .Add(
                    this.negativeButton.onClick.Subscribe(
                        () => this.Hide(false)
                    )
                );
        }

        public Task<bool> Confirm(string message, Sprite icon)
        {
            this.descriptionText.text = message;
            this.iconImage.sprite = icon;

            this.timeLeft = this.timeout;
            this.hidden = false;

            this.promise = new TaskCompletionSource<bool>();
            this.gameObject.SetActive(true);

            return this.promise.Task;
        }

        private void Update()
        {
            if (this.hidden)
                return;

            this.timeLeft -= Time.deltaTime;

            // The slider shows the fraction of time left: with a timeout of 5, a timeLeft of 2.5
            // gives 0.5.
            if (this.timeLeft > 0)
            {
                this.timeoutSlider.value = this.timeLeft / this.timeout;
            }
            else
            {
                // Running out of time counts as declining.
                this.Hide(false);
            }
        }

        private async void Hide(bool result)
        {
            // Set first so Update stops counting and cannot start Hide a second time during the
            // close animation.
            this.hidden = true;

            var animator = this.GetComponent<Animator>();
            // Without an Animator the answer is delivered at once, with no close delay.
            if (animator)
            {
                animator.SetTrigger("Close");
                await Task.Delay(TimeSpan.FromSeconds(this.closeAnimationDelay));
            }

            this.promise.SetResult(result);
            this.gameObject.SetActive(false);
        }

        public override void OnDisable()
        {
            base.OnDisable();
            this.subscriptions.UnsubscribeAll();
        }
    }
}
