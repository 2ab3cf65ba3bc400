using System.Linq;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Components;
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
        /// The popups both menu scenes hold: the notification, and the alert and the confirmation
        /// hidden until shown, with the error texts' terms and the confirmation's button texts,
        /// which it looks up once and an inactive popup cannot find.
        /// </summary>
        private static void Popups(GameObject canvas)
        {
            Data.Terms(GameManager.Instance.LocalizedStrings);
            Child(canvas, nameof(Notification)).AddComponent<Notification>();
            foreach (var popup in new[] { typeof(DefaultAlert), typeof(DefaultConfirmation) })
            {
                Child(canvas, popup.Name).Also(go => go.AddComponent(popup)).SetActive(false);
            }
            var confirmation = canvas.GetComponentInChildren<Confirmation>(true);
            foreach (var button in new[] { "positiveButton", "negativeButton" })
            {
                Set(confirmation, button + "Text", Child(confirmation.transform.Find(button).gameObject, "text").AddComponent<TextMeshProUGUI>());
            }
            Set(confirmation, "initialized", true);
        }

        /// <summary>
        /// The sign-in path's part of the menu scene: the ban alert (hidden until shown) with its
        /// expiry, the button text of the create screen, and the auth screen's background (the one
        /// the preloading screen picked).
        /// </summary>
        private static void BuildSignIn(GameObject canvas)
        {
            var ban = Child(canvas, nameof(BanAlert)).AddComponent<BanAlert>();
            Set(ban, "expiresObjects", new[] { Get<Component>(ban, "expiresText").gameObject });
            ban.gameObject.SetActive(false);
            var save = canvas.GetComponentInChildren<CharacterEditorMenu>(true).transform.Find("saveButton");
            Child(save.gameObject, "text").AddComponent<TextMeshProUGUI>();
            AuthBackground(canvas.GetComponentInChildren<AuthMenu>(true).gameObject, true);
        }

        /// <summary>
        /// A sign-in screen's background: one of two blank images, picked at random or as the
        /// preloading screen picked it.
        /// </summary>
        private static void AuthBackground(GameObject screen, bool usePreloadingImage)
        {
            Create<AuthBackgroundController>("background", screen.transform, background =>
            {
                Set(background, "usePreloadingImage", usePreloadingImage);
                Set(background, "images", new[] { "authBackground1", "authBackground2" }
                    .Select(name => new AuthBackgroundImage { image = new Sprite { name = name }, objects = new GameObject[0] }).ToArray());
            });
        }
    }
}
