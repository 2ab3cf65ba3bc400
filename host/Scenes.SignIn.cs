using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The sign-in path's part of the menu scene: the error texts' terms, the popups
        /// with the Alert or Confirmation each requires (hidden until shown), the button texts of the
        /// create screen and the confirmation, and the settings' account tab.
        /// </summary>
        private static void BuildSignIn(GameObject canvas)
        {
            Data.Terms(GameManager.Instance.LocalizedStrings);
            foreach (var popup in new[] { typeof(DefaultAlert), typeof(BanAlert), typeof(DefaultConfirmation) })
            {
                var go = canvas.GetComponentInChildren(popup, true)?.gameObject ?? Child(canvas, popup.Name);
                var required = popup == typeof(DefaultConfirmation) ? typeof(Confirmation) : typeof(Alert);
                if (!go.GetComponent(required))
                {
                    go.AddComponent(required);
                }
                if (!go.GetComponent(popup))
                {
                    go.AddComponent(popup);
                }
                go.SetActive(false);
            }
            var settings = canvas.GetComponentInChildren<SettingsMenu>(true);
            var account = Create<Button>("accountTab", settings.transform).gameObject.AddComponent<Tab>();
            Set(settings, "accountTab", account);
            settings.tabs = new[] { account };
            Set(settings, "initialTab", account);
            settings.transform.Find("addMimicryConfirmation").gameObject.SetActive(false);
            var save = canvas.GetComponentInChildren<CharacterEditorMenu>(true).transform.Find("saveButton");
            Child(save.gameObject, "text").AddComponent<TextMeshProUGUI>();
            // The button texts the confirmation looks up once, which an inactive popup cannot find.
            var confirmation = canvas.GetComponentInChildren<Confirmation>(true);
            foreach (var button in new[] { "positiveButton", "negativeButton" })
            {
                Set(confirmation, button + "Text", Child(confirmation.transform.Find(button).gameObject, "text").AddComponent<TextMeshProUGUI>());
            }
            Set(confirmation, "initialized", true);
        }
    }
}
