/*
 * Lets the user request an account recovery email. The field is prefilled from an "email"
 * navigation argument, and the recover button sends the entered address through UserService. On
 * success the router goes back and an alert confirms the email was sent. The back button and
 * Escape both go back.
 */
using System.Collections.Generic;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Validation;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    public class RecoverMimicryMenu : BaseMenu, IArgumentsProvider
    {
        [SerializeField] private Button backButton;

        [SerializeField] private TMP_InputField recoverEmailField;
        [SerializeField] private Button recoverButton;

        public Dictionary<string, object> Arguments { get; set; }

        /// <summary>
        /// Falls back to an empty string when the arguments hold no string under "email".
        /// </summary>
        private string InitialEmail => Arguments.TryCastValue("email", out string initialEmail) ? initialEmail : "";

        protected void OnEnable()
        {
            recoverEmailField.text = InitialEmail;

            subscriptions.Add(backButton.onClick.Subscribe(router.Back))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(router.Back))
                .Add(recoverButton.onClick.Subscribe(Register));
        }

        private void Register()
        {
            // UsingLoading from the base menu wraps the async work. The router goes back before
            // the confirmation alert is awaited.
            UsingLoading(async () =>
            {
                await UserService.RecoverMimicry(recoverEmailField.text);

                router.Back();

                await Alert.Show(Strings.restoreEmailSent);
            });
        }

        /// <summary>
        /// Builds the arguments that InitialEmail reads, with the address stored under the key
        /// "email".
        /// </summary>
        public static Dictionary<string, object> CreateArguments(string email)
        {
            return new Dictionary<string, object>
            {
                { "email", email }
            };
        }
    }
}
