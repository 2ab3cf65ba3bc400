/*
 * Shows a referral popup with the player's PlayFab id and reward amounts from the referral config,
 * and lets the player copy that id or share an invite. Show keeps a loading indicator up while the
 * config loads, then opens the alert. Any failure hides the indicator, logs the error and shows a
 * plain alert, using the exception's localized message when it has one. The source given to Show
 * is kept for the invite event's name.
 */
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using ElteVan.Mimicry.Utility.Sharing;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
  [RequireComponent(typeof(Alert))]
  public class ReferrerAlert : BaseMenu
  {
    [SerializeField] private TMPro.TMP_Text referrerIdText;
    [SerializeField] private Button copyReferrerIdButton;
    [SerializeField] private TMPro.TMP_Text referralInfoText;
    [SerializeField] private TMPro.TMP_Text referrerRewardAmountText;
    [SerializeField] private TMPro.TMP_Text referrerRewardInfoText;
    [SerializeField] private TMPro.TMP_Text referralRewardAmountText;
    [SerializeField] private Button inviteReferralButton;

    private string source;
    private Alert alert;

    public async Task Show(string source)
    {
      try
      {
        LoadingIndicator.Show();
        this.source = source;

        // Init must finish before the alert opens, because the texts it fills depend on an awaited
        // config fetch.
        await Init();

        LoadingIndicator.Hide();

        if (!alert)
        {
          alert = GetComponent<Alert>();
        }
        await alert.Show();
      }
      catch (LocalizedException e)
      {
        LoadingIndicator.Hide();
        logger.Error(e);
        await Alert.Show(e.LocalizedMessage);
      }
      catch (Exception e)
      {
        LoadingIndicator.Hide();
        logger.Error(e);
        await Alert.Show(Strings.unknownError);
      }
    }

    private async Task Init()
    {
      referrerIdText.text = UserService.PlayFabId;

      var config = await UserService.ReferralConfig.GetValue();
      referralInfoText.text = string.Format(Strings.referralInfo, config.maxReferrerRewardCount);
      referrerRewardAmountText.text = config.referrerReward.gold.ToString();
      referrerRewardInfoText.text = string.Format(Strings.referrerRewardInfo, config.maxReferrerRewardCount);
      referralRewardAmountText.text = config.referralReward.gold.ToString();
    }

    /// <summary>
    /// Button handlers are added each time the popup is enabled, into the subscriptions collection
    /// inherited from BaseMenu.
    /// </summary>
    private void OnEnable()
    {
      subscriptions.Add(copyReferrerIdButton.onClick.Subscribe(CopyReferrerId))
                   .Add(inviteReferralButton.onClick.Subscribe(InviteReferral));
    }

    private async Task CopyReferrerId()
    {
      GUIUtility.systemCopyBuffer = UserService.PlayFabId;
      EventBus.Dispatch(new UserEvent("copy_referrer_id"));

      await Notification.Show(Strings.referrerIdCopied, 2f);
    }

    private async Task InviteReferral()
    {
      var shareResult = await ShareManager.Share(string.Format(Strings.referralInviteMessage, UserService.PlayFabId));
      // The event name joins the source and the share result, for example source "menu" with
      // result "shared" gives "referral_menu_shared"; the share target is passed as the second
      // value.
      EventBus.Dispatch(new UserEvent($"referral_{this.source}_{shareResult.result}", shareResult.target));
    }
  }
}
