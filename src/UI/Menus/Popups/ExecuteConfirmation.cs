/*
 * Shows a yes/no panel and returns a task that completes with the answer. Confirm makes a fresh
 * task, activates the panel and hides the camera-switch UI. Hide, called by either button,
 * resolves that task, deactivates the panel and shows the camera switch again. The button
 * listeners are attached only while the panel is enabled.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.UI.Input.State.Handlers;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class ExecuteConfirmation : MonoBehaviour
    {
        [SerializeField]
        private Button confirmButton;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private StateUIHandler cameraSwitch;

        public bool IsActive => this.gameObject.activeSelf;

        private readonly Subscriptions subscriptions = new Subscriptions();

        /// <summary>
        /// Replaced on each Confirm, so every call awaits its own answer.
        /// </summary>
        private TaskCompletionSource<bool> promise = new TaskCompletionSource<bool>();

        private void OnEnable()
        {
            this.subscriptions
                .Add(this.closeButton.onClick.Subscribe(() => this.Hide(false)))
                .Add(
                    this.confirmButton.onClick.Subscribe(
                        () => this.Hide(true)
                    )
                );
        }

        private void OnDisable()
        {
            this.subscriptions.UnsubscribeAll();
        }

        public Task<bool> Confirm()
        {
            this.promise = new TaskCompletionSource<bool>();

            this.gameObject.SetActive(true);
            this.cameraSwitch.SetVisible(false);

            return this.promise.Task;
        }

        public void Hide(bool result)
        {
            // When the panel is already inactive the call does nothing, so a late call cannot
            // resolve a finished task a second time.
            if (!this.IsActive)
                return;

            this.promise.SetResult(result);
            this.gameObject.SetActive(false);
            this.cameraSwitch.SetVisible(true);
        }
    }
}
