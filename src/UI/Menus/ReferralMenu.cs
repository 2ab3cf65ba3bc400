/*
 * Shows a screen for entering a referrer id. Redeeming sends the id to a PlayFab function,
 * dispatches a referral_used event, shows the returned reward and then clears the route to
 * /create. Skipping, by button or Escape, goes straight to /create. Errors are logged and shown as
 * alerts, localized when possible, and the finally block hides the loading indicator.
 */
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    public class ReferralMenu : BaseMenu
    {
        [SerializeField] private TMP_InputField referrerIdField;

        [SerializeField] private Button redeemReferralButton;

        [SerializeField] private Button skipButton;

        private RewardNotification RewardNotification => SceneSingleton<RewardNotification>.Instance;

        private void OnEnable()
        {
            // The field is emptied every time the screen opens, so a previously entered id is not
            // kept.
            referrerIdField.text = "";

            subscriptions
                .Add(redeemReferralButton.onClick.Subscribe(OnRedeemReferralButtonClicked))
                .Add(skipButton.onClick.Subscribe(OnSkipButtonClicked))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(OnSkipButtonClicked))
            ;
        }

        /// <summary>
        /// The analytics event, the reward display and the navigation all happen only after
        /// RedeemReferral returns without throwing.
        /// </summary>
        private async Task OnRedeemReferralButtonClicked()
        {
            try
            {
                LoadingIndicator.Show();

                var reward = await PlayFabFunctions.RedeemReferral(referrerIdField.text);

                EventBus.Dispatch(new UserEvent("referral_used"));
                
                await RewardNotification.Show(reward);

                // Navigation waits until the reward notification task completes.
                router.Clear("/create");
            }
            catch (LocalizedException e)
            {
                logger.Error(e);

                await Alert.Show(e.LocalizedMessage);
            }
            catch (Exception e)
            {
                logger.Error(e);

                await Alert.Show(Strings.unknownError);
            }
            finally
            {
                LoadingIndicator.Hide();
            }
        }

        private void OnSkipButtonClicked()
        {
            router.Clear("/create");
        }
    }
}
