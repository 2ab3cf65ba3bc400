/*
 * Binds the account screen's controls each time it is enabled. Sign-in and registration pass the
 * typed e-mail and password to UserService through the inherited Login helper. Recovery opens
 * "/recover" with the typed e-mail, and both the Back button and Escape step back in the router.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    /// <summary>
    /// E-mail account screen ("/auth/mimicry"): sign in, register, or go to recovery with the
    /// typed e-mail.
    /// </summary>
    public class AuthMimicryMenu : AuthCallbacksMenu
    {
        // Inspector

        [SerializeField] private TMP_InputField emailField;
        [SerializeField] private TMP_InputField passwordField;
        [SerializeField] private Button loginButton;
        [SerializeField] private Button registerButton;
        [SerializeField] private Button recoverButton;
        [SerializeField] private Button backButton;

        // Methods

        private void OnEnable()
        {
            // Emptied on every enable so that a password from an earlier visit is not shown again;
            // the e-mail field keeps its text.
            passwordField.text = "";

            // The lambdas read both fields at click time, so they send whatever is typed when the
            // button is pressed.
            subscriptions
                .Add(loginButton.onClick.Subscribe(() => Login(() => UserService.LoginMimicry(emailField.text, passwordField.text))))
                .Add(registerButton.onClick.Subscribe(() => Login(() => UserService.RegisterMimicry(emailField.text, passwordField.text))))
                .Add(recoverButton.onClick.Subscribe(() => router.Push("/recover", RecoverMimicryMenu.CreateArguments(emailField.text))))
                .Add(backButton.onClick.Subscribe(router.Back))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(router.Back));
        }
    }
}
