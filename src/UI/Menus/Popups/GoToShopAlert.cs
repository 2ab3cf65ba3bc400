/*
 * Shows a prompt that sends the player to the shop. On enable it clears the GoToShopActive
 * setting, wires the shop button and fills in the description text. The button listener is removed
 * on disable.
 */
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class GoToShopAlert : MonoBehaviour
    {
        [SerializeField]
        private Router router;

        [SerializeField]
        private Button shopButton;
        
        [SerializeField]
        private TMP_Text shopDesc;

        [SerializeField]
        private LocalizedString goToShopTerm;
        
        private ISubscription subscription;

        private void OnEnable()
        {
            SettingsManager.Instance.GoToShopActive = false;

            this.subscription = this.shopButton.onClick.Subscribe(
                () =>
                {
                    // Navigates first and then closes the Alert on this same object.
                    this.router.Push("/shop");
                    this.GetComponent<Alert>().Hide();
                }
            );

            // The localized term is used as a format string, and the local Photon player's
            // nickname fills its first placeholder.
            this.shopDesc.text = string.Format(this.goToShopTerm, PhotonNetwork.LocalPlayer.NickName);
        }

        private void OnDisable()
        {
            this.subscription.Unsubscribe();
        }
    }
}
