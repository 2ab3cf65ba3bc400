/*
 * Panel advertising one promotional game link together with the reward its activity grants. While
 * enabled, it shows the reward for its promo from the user service's promo rewards stream. A click
 * on the link opens the promo's game page, asks the user service to grant the reward, and shows a
 * reward notification on success or an alert on failure. It then hides the panel. Clicking the
 * overlay also hides it.
 */
using System;
using System.Collections.Generic;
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
    public class NewGameHintPanel : BaseMenu
    {
        [SerializeField]
        private PromoLinkButton promoLinkButton;
        [SerializeField]
        private Button overlayButton;
        [SerializeField]
        private Sprite xpSprite;
        [SerializeField]
        private Sprite silverSprite;
        [SerializeField]
        private Sprite goldSprite;

        public string Promo => promoLinkButton.promo;

        private void OnEnable()
        {
            // Starts from an empty map so the reward badge is hidden until the stream supplies
            // data.
            UpdateRewards(new Dictionary<string, PlayerReward>());

            subscriptions
                .Add(promoLinkButton.button.onClick.Subscribe(OnPromoClicked))
                .Add(UserService.PromoRewards.Subscribe(UpdateRewards, true))
                .Add(overlayButton.onClick.Subscribe(Hide));
        }

        private void UpdateRewards(Dictionary<string, PlayerReward> rewards)
        {
            // A missing key and a null entry both hide the badge.
            if (rewards.TryGetValue(promoLinkButton.promo, out var reward) && reward != null)
            {
                ShowReward(promoLinkButton, reward);
            }
            else
            {
                HideReward(promoLinkButton);
            }
        }

        private void ShowReward(PromoLinkButton button, PlayerReward reward)
        {
            // Only one currency is shown, checked in the order gold, silver, XP. For example, gold
            // 0, silver 50 and xp 200 shows 50 with the silver sprite. All three at zero hides the
            // badge.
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

        private async void OnPromoClicked()
        {
            // The game page opens before the reward request and outside the try, so it opens
            // whether or not the request succeeds.
            OpenGamePage(promoLinkButton.promo);

            try
            {
                // The indicator covers the request, the notification and any error alert until
                // finally hides it.
                LoadingIndicator.Show();

                var result = await UserService.RewardPromoActivity(promoLinkButton.promo);
                // The notification reuses the badge text and sprite currently displayed, not
                // values taken from result.
                if (result != null)
                    await SceneSingleton<RewardNotification>.Instance.Show(
                        promoLinkButton.rewardText.text,
                        promoLinkButton.rewardImage.sprite
                    );
            }
            catch (LocalizedException exception)
            {
                // Localized failures show their own message. Any other exception falls back to the
                // generic unknown-error string. Both are logged first.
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
                LoadingIndicator.Hide();
                // The panel hides after every click, whether or not the reward was granted.
                Hide();
            }
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
