using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Popups;
using TMPro;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The sign-in path's part of the menu scene: the wardrobe, the create screen's save text, the popups it shows, each with the Alert or
        /// Confirmation it requires, hidden until shown.
        /// </summary>
        private static void BuildSignIn(GameObject managers, GameObject canvas)
        {
            Data.Skins(managers.GetComponentInChildren<SkinManager>(true));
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
            var save = canvas.GetComponentInChildren<CharacterEditorMenu>(true).transform.Find("saveButton");
            Child(save.gameObject, "text").AddComponent<TextMeshProUGUI>();
        }
    }
}
