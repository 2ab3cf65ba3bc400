/*
 * Runs the chest-opening sequence, driven by the next button. A ChestRewardRewarded event resets
 * the state and shows the closed chest. Each next click then plays the open animation if the chest
 * is still showing and reveals the rewards one at a time, followed by the merged summary. A final
 * click hides the panel and completes the promise carried by the event. rewardIndex and isFinal
 * are the only progress state, and both are reset for each new chest.
 */
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.UI;

using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Events;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;

using SeasonReward = ElteVan.Mimicry.Seasons.Rewards.SeasonReward;
using RewardInfo = ElteVan.Mimicry.Seasons.Rewards.RewardInfo;
using RewardType = ElteVan.Mimicry.Seasons.Rewards.RewardType;
using RewardsManager = ElteVan.Mimicry.Seasons.Rewards.RewardsManager;
#nullable enable

namespace ElteVan.Mimicry.UI.Menus.Seasons.Chests.OpenedMenu
{
#pragma warning disable IDE1006 // Naming Styles
    public class ChestOpenedMenu : MonoBehaviour
    {
        [SerializeField] private GameObject rootPanel = default!;
        [SerializeField] private ChestView chestView = default!;
        [SerializeField] private ChestItemView itemView = default!;
        [SerializeField] private ChestFinalView finalView = default!;
        [SerializeField] private Button nextButton = default!;

        /// <summary>
        /// Holds the event and button subscriptions made in Awake, which OnDestroy releases
        /// together.
        /// </summary>
        private readonly Subscriptions subscriptions = new Subscriptions();

        private SeasonReward[] currentRewards = null!;
        private int rewardIndex;

        private bool isFinal = false;

        private RewardsManager RewardsManager => SceneSingleton<RewardsManager>.Instance;
        private SkinManager SkinManager => SceneSingleton<SkinManager>.Instance;

        /// <summary>
        /// Completed with true when the player dismisses the summary. It may be null, so completion
        /// uses a null-conditional call.
        /// </summary>
        private TaskCompletionSource<bool>? closeMenuPromise;

        #region Unity Methods

        private void Awake()
        {
            subscriptions
                .Add(EventBus.Subscribe<ChestRewardRewarded>(e => ShowRewards(e.type, e.rewards, e.closePromise)))
                .Add(nextButton.onClick.Subscribe(OnNextClick));
        }
        #endregion

        private void ShowRewards(ChestType type, SeasonReward[] rewards, TaskCompletionSource<bool> closePromise)
        {
            HideAll();
            rootPanel.SetActive(true);

            currentRewards = rewards;
            closeMenuPromise = closePromise;
            rewardIndex = 0;
            isFinal = false;

            // The chest's own info is looked up with RewardType.Chest and the enum member name as
            // the id. For example, ChestType.Opponent gives the id "Opponent".
            RewardInfo chestInfo = RewardsManager.GetRewardInfo(RewardType.Chest, type.ToString("G"));

            rootPanel.SetActive(true);
            chestView.Show(chestInfo.icon);
        }

        private void HideAll()
        {
            chestView.Hide();
            itemView.Hide();
            finalView.Hide();
        }

        private async void OnNextClick()
        {
            if (chestView.gameObject.activeSelf)
            {
                // Only the first click after ShowRewards finds the chest active. The animation
                // therefore plays once, and the first reward appears in that same click.
                await chestView.ShowOpenAnimation();
            }

            HideAll();

            // Trace for three rewards: clicks one to three show rewards 0, 1 and 2 with 2, 1 and 0
            // left, click four shows the summary, and click five closes the panel.
            if (rewardIndex < currentRewards.Length)
            {
                SeasonReward reward = currentRewards[rewardIndex];

                string name;
                Sprite icon;

                if (reward.type == RewardType.Skin)
                {
                    ShopItemInfo skinInfo = SkinManager.GetSkinInfo(reward.id);
                    name = skinInfo.ShopNameTerm;
                    icon = skinInfo.shopIcon;
                }
                else
                {
                    RewardInfo rewardInfo = RewardsManager.GetRewardInfo(reward.type, reward.id);
                    name = rewardInfo.NameTerm;
                    icon = rewardInfo.icon;
                }

                // The remaining count excludes the reward currently being shown.
                itemView.ShowReward(name, icon, reward.amount, currentRewards.Length - (rewardIndex + 1));
                rewardIndex++;
            }
            else if (!isFinal)
            {
                // The summary receives the whole array, including the rewards already revealed one
                // by one.
                finalView.ShowAllRewards(currentRewards);
                isFinal = true;
            }
            else
            {
                rootPanel.SetActive(false);
                closeMenuPromise?.SetResult(true);
            }
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
#pragma warning restore IDE1006 // Naming Styles
}
