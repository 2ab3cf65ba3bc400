/*
 * Tab menu for the coin shop; its back button and Esc both route back, and it broadcasts
 * CoinShopMenuEnabled with true on enable and false on disable so other listeners know whether the
 * shop is open.
 */
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    public class CoinsShopMenu : TabMenu
    {
        [SerializeField]
        private Button backButton;

        protected override void OnEnable()
        {
            base.OnEnable();
            subscriptions
                .Add(backButton.onClick.Subscribe(router.Back))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(router.Back));
            EventBus.Dispatch(new CoinShopMenuEnabled(true));
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventBus.Dispatch(new CoinShopMenuEnabled(false));
        }
    }
}
