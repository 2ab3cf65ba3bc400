/*
 * Asks for an email and password and adds them to the current user through UserService.AddMimicry.
 * Confirm opens the popup and returns a task that becomes true after a successful add, or false
 * when the close or overlay button is used. A failure shows an error alert and leaves the popup
 * open, so the player can try again.
 */
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.UI.Routing;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PlayFab.ClientModels;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class AddMimicryConfirmation : BaseMenu
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private Button overlayButton;

        [SerializeField] private float closeAnimationDelay;

        [SerializeField] private TMP_InputField emailField;
        [SerializeField] private TMP_InputField passwordField;
        [SerializeField] private Button addButton;

        private Animator animator;

        /// <summary>
        /// Replaced on each Confirm, so each caller waits on its own result.
        /// </summary>
        private TaskCompletionSource<bool> promise = new TaskCompletionSource<bool>();

        protected override void Awake()
        {
            base.Awake();

            animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Both fields are cleared every time the popup opens, so earlier input never carries over.
        /// </summary>
        private void OnEnable()
        {
            emailField.text = "";
            passwordField.text = "";

            subscriptions.Add(closeButton.onClick.Subscribe(() => Hide(false)))
                .Add(overlayButton.onClick.Subscribe(() => Hide(false)))
                .Add(addButton.onClick.Subscribe(OnLinkButtonClicked));
        }

        public Task<bool> Confirm()
        {
            promise = new TaskCompletionSource<bool>();

            gameObject.SetActive(true);

            return promise.Task;
        }

        /// <summary>
        /// On success the loading indicator hides only after the close animation. After an error it
        /// hides at once, since the error handlers are async void and are not awaited.
        /// </summary>
        private async Task OnLinkButtonClicked()
        {
            try
            {
                LoadingIndicator.Show();

                await UserService.AddMimicry(emailField.text, passwordField.text);

                await Hide(true);
            }
            catch (LocalizedException e)
            {
                OnAddError(e);
            }
            catch (Exception e)
            {
                OnUnknownError(e);
            }
            finally
            {
                LoadingIndicator.Hide();
            }
        }

        private async void OnAddError(LocalizedException e)
        {
            logger.Error(e);

            await SceneSingleton<DefaultAlert>.Instance.Show(e.LocalizedMessage);
        }

        private async void OnUnknownError(Exception e)
        {
            logger.Error(e);

            await SceneSingleton<DefaultAlert>.Instance.Show(Strings.unknownError);
        }

        /// <summary>
        /// With an Animator present, the result waits closeAnimationDelay seconds so the Close
        /// animation can play before the object is deactivated.
        /// </summary>
        private async Task Hide(bool result)
        {
            if (animator)
            {
                animator.SetTrigger("Close");

                await Task.Delay(TimeSpan.FromSeconds(closeAnimationDelay));
            }

            promise.SetResult(result);

            gameObject.SetActive(false);
        }
    }
}
