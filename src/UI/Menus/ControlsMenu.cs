/*
 * Controls screen that returns to the previous route when its back button is clicked or Esc is
 * pressed, through handlers kept in the base class's subscription collection.
 */
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    public class ControlsMenu : BaseMenu
    {
        [SerializeField]
        private Button backButton;

        private void OnEnable()
        {
            subscriptions
                .Add(backButton.onClick.Subscribe(router.Back))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(router.Back));
        }
    }
}
