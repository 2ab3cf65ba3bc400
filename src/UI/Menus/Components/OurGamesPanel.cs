/*
 * Panel listing several promotional game links, each with a badge for the reward its activity
 * grants. While enabled, it keeps every badge in step with the user service's promo rewards
 * stream. Clicking a link opens that game's page, requests the reward and reports the outcome
 * through a reward notification or an alert. The panel stays open after a click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class OurGamesPanel : BaseMenu
    {
        [SerializeField]
        private PromoLinkButton[] promoLinkButtons;
        [SerializeField]
        private Sprite xpSprite;
        [SerializeField]
        private Sprite silverSprite;
        [SerializeField]
        private Sprite goldSprite;

        private void OnEnable()
        {
            // An empty map first hides every badge until reward data arrives.
            UpdateRewards(new Dictionary<string, PlayerReward>());

            // One click subscription per button, each closure capturing its own promoLinkButton so
            // a click acts on that button's promo.
            subscriptions
                .Add(promoLinkButtons
                    .Select(promoLinkButton => promoLinkButton.button.onClick.Subscribe(() =>
                    {
                        OnPromoClicked(promoLinkButton);
                    })))
                .Add(UserService.PromoRewards.Subscribe(UpdateRewards, true));
        }

        private void UpdateRewards(Dictionary<string, PlayerReward> rewards)
        {
            foreach (var promoLinkButton in promoLinkButtons)
            {
                // Each button is looked up by its promo key. A missing key or a null entry hides
                // that button's badge.
                if (rewards.TryGetValue(promoLinkButton.promo, out var reward) && reward != null)
                {
                    ShowReward(promoLinkButton, reward);
                }
                else
                {
                    HideReward(promoLinkButton);
                }
            }
        }

        private void ShowReward(PromoLinkButton button, PlayerReward reward)
        {
            // Gold takes precedence over silver, and silver over XP. A reward of 0 gold, 0 silver
            // and 150 XP shows 150 with the XP sprite. All three at zero hides the badge.
            if (reward.gold != 0)
            {
                button.rewardText.text = reward.gold.ToString();
                button.rewardImage.sprite = goldSprite;
                button.rewardText.gameObject.SetActive(true);
                button.rewardImage.gameObject.SetActive(true);
            }
            else if (reward.silver != 0)
            {
                button.rewardText.text = reward.silver.ToString();
                button.rewardImage.sprite = silverSprite;
                button.rewardText.gameObject.SetActive(true);
                button.rewardImage.gameObject.SetActive(true);
            }
            else if (reward.xp != 0)
            {
                button.rewardText.text = reward.xp.ToString();
                button.rewardImage.sprite = xpSprite;
                button.rewardText.gameObject.SetActive(true);
                button.rewardImage.gameObject.SetActive(true);
            }
            else
            {
                HideReward(button);
            }
        }

        private void HideReward(PromoLinkButton button)
        {
            button.rewardText.gameObject.SetActive(false);
            button.rewardImage.gameObject.SetActive(false);
        }

        private async void OnPromoClicked(PromoLinkButton promoLinkButton)
        {
            // Opened before the request and outside the try, so the page opens whether or not the
            // reward request succeeds.
            OpenGamePage(promoLinkButton.promo);

            try
            {
                LoadingIndicator.Show();

                var result = await UserService.RewardPromoActivity(promoLinkButton.promo);
                // A null result skips the notification, which shows the badge text and sprite as
                // they currently read.
                if (result != null)
                    await SceneSingleton<RewardNotification>.Instance.Show(
                        promoLinkButton.rewardText.text,
                        promoLinkButton.rewardImage.sprite
                    );
            }
            catch (LocalizedException exception)
            {
                // Localized errors show their own message; anything else shows the generic
                // unknown-error text. Both are logged first.
                logger.Error(exception);
                await Alert.Show(exception.LocalizedMessage);
            }
            catch (Exception exception)
            {
                logger.Error(exception);
                await Alert.Show(Strings.unknownError);
            }
            finally
            {
                // Runs on every path, so the loading indicator does not stay up after the request
                // or its alerts. The panel itself stays open.
                LoadingIndicator.Hide();
            }
        }
    }
}
