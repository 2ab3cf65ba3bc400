using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    /// <summary>
    /// First screen ("/auth"). A remembered account signs in by itself; otherwise, or when that
    /// fails, the player picks guest play or the e-mail account screen.
    /// </summary>
    public class AuthMenu : AuthCallbacksMenu
    {
        // Inspector

        [SerializeField] private GameObject buttonsPanel;
        [SerializeField] private Button guestButton;
        [SerializeField] private Button mimicryButton;

        // Methods

        private void OnEnable()
        {
            subscriptions
                .Add(guestButton.onClick.Subscribe(() => Login(UserService.LoginGuest)))
                .Add(mimicryButton.onClick.Subscribe(() => router.Push("/mimicry")));

            var remembered = UserService.AuthMethod != AuthMethod.None && !string.IsNullOrEmpty(UserService.Token);
            buttonsPanel.SetActive(!remembered);
            if (remembered)
            {
                Login(UserService.LoginToken);
            }
        }

        protected override void OnLoginRefused(LocalizedException e)
        {
            // The remembered account is gone: forget it so the next sign-in starts fresh.
            if (e is AccountNotFoundException)
            {
                UserService.ClearRememberMe();
            }
            OnLoginFailed(e);
        }

        protected override void OnLoginEnded()
        {
            if (buttonsPanel)
            {
                buttonsPanel.SetActive(true);
            }
        }
    }
}
