/*
 * Shows the premium season offer, with preview images of premium skins, a description that
 * includes the price, a purchase button and two legal links. On enable it adds button and
 * premium-status handlers to the base menu's subscriptions, then fills the offer asynchronously.
 * The purchase button uses the premiumItem found during that fill. When premium status turns true,
 * the menu goes back through the router after a two-second delay. The back button goes back at
 * once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Seasons
{
    public class PremiumMenu : BaseMenu
    {
        [SerializeField] private Button backButton;
        [SerializeField] private Button activateButton;

        [SerializeField] private ShopItemInfo premiumInfo;
        [SerializeField] private Image[] skinImages;
        [SerializeField] private Text description;
        [SerializeField] private I2.Loc.LocalizedString descriptionTerm;

        [SerializeField] private Button privacyPolicyLink;
        [SerializeField] private Button agreementLink;

        private GameItem premiumItem;

        private RewardsManager RewardsManager => SceneSingleton<RewardsManager>.Instance;

        private void OnEnable()
        {
            // The premium handler is added with invoke: true, so a user who already has premium is
            // sent back shortly after the menu opens.
            subscriptions.Add(backButton.onClick.Subscribe(() => Hide()))
                .Add(activateButton.onClick.Subscribe(OnActivateClick))
                .Add(UserService.HasPremium.Subscribe(OnPremiumStatusChanged, invoke: true))
                .Add(privacyPolicyLink.onClick.Subscribe(() => Application.OpenURL("https://studio.example/mimicry/privacy")))
                .Add(agreementLink.onClick.Subscribe(() => Application.OpenURL("https://studio.example/mimicry/terms")));

            FillPremiumInfo();
        }

        private async void FillPremiumInfo()
        {
            var items = await UserService.GameItems.GetValue();
            var cursor = await UserService.SeasonCursor.GetValue();
            var skins = cursor.season.rewards.rewardsPremium.Where(x => x.type == RewardType.Skin)
                .ToArray();

            // premiumItem is set only after both awaits finish. Single throws unless exactly one
            // game item matches premiumInfo.
            premiumItem = items.Single(x => x.info == premiumInfo);

            // j walks the premium skin list, but slot 1 always shows the last skin and does not
            // advance j. For example, with skins A, B, C, D and three images, the slots show A, D,
            // B. skins must hold at least one entry, because skins[j] is read before the slot
            // check.
            for (int i = 0, j = 0; i < skinImages.Length; i++)
            {
                var skin = skins[j];

                if (i == 1)
                {
                    // Show only last skin
                    skin = skins.Last();
                }
                else
                {
                    j++;
                }

                var info = RewardsManager.GetRewardInfo(RewardType.Skin, skin.id);
                skinImages[i].sprite = info.icon;
            }

            // The localized term is the format string, and the price string fills its first
            // placeholder.
            description.text = string.Format(descriptionTerm, premiumItem.LocalizedPriceString);
        }

        private void OnActivateClick()
        {
            PurchaseItem(premiumItem, null);
        }

        private void OnPremiumStatusChanged(bool hasPremium)
        {
            if (hasPremium)
            {
                Hide(delay: 2000);
            }
        }

        /// <summary>
        /// delay is in milliseconds. Zero skips the wait and goes back immediately.
        /// </summary>
        private async void Hide(int delay = 0)
        {
            if (delay > 0)
            {
                await Task.Delay(delay);
            }

            router.BackNoFade();
        }
    }
}
