/*
 * Base popup whose Show task stays pending until the popup is closed. The close button, the
 * overlay and the Esc handler all close it through Hide, which first plays a Close animation when
 * an Animator is present. Canceled closes it at once and cancels the task instead.
 */
using ElteVan.Mimicry.Utility.Extensions;
using System;
using System.Collections;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class Alert : Routing.BaseMenu
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private Button overlayButton;
        [SerializeField] private TMP_Text messageText;

        [SerializeField] private float closeAnimationDelay;

        private Animator animator;

        /// <summary>
        /// Replaced on each Show, so the latest caller is the one that receives the result.
        /// </summary>
        private TaskCompletionSource<bool> promise = new TaskCompletionSource<bool>();

        protected override void Awake()
        {
            base.Awake();

            animator = GetComponent<Animator>();
        }

        protected virtual void OnEnable()
        {
            subscriptions.Add(closeButton.onClick.Subscribe(Hide))
                .Add(overlayButton.onClick.Subscribe(Hide))
                .Add(Utility.SceneSingleton<Routing.EscHandler>.Instance.Subscribe(Hide));
        }

        public async Task Show()
        {
            promise = new TaskCompletionSource<bool>();

            gameObject.SetActive(true);

            await promise.Task;
        }

        public async Task Show(string message)
        {
            promise = new TaskCompletionSource<bool>();

            messageText.text = message;

            gameObject.SetActive(true);

            await promise.Task;
        }

        public void Canceled()
        {
            // Awaiting callers get a TaskCanceledException instead of a normal completion, and no
            // close animation plays.
            promise.TrySetCanceled();

            gameObject.SetActive(false);
        }

        public void Hide() => StartCoroutine(HideDelayed());

        private IEnumerator HideDelayed()
        {
            if (animator)
            {
                animator.SetTrigger("Close");

                // The task completes only after this delay, so callers resume once the animation
                // has had closeAnimationDelay seconds.
                yield return new WaitForSeconds(closeAnimationDelay);
            }

            promise.SetResult(true);

            gameObject.SetActive(false);
        }
    }
}
