/*
 * Builds and refreshes the season pass screen and handles claiming its rewards. UpdateRewards is
 * triggered by claim events and premium changes. It reads the season cursor, states, XP and
 * premium flag from UserService, fills one row per level, sizes the scroll content and sets the
 * progress slider. Clicking a claimable slot goes through OnRewardCellClicked, which may route a
 * multipliable free reward through a rewarded ad first. The path ends in RewardSeason, which
 * claims the reward and dispatches events that ChestOpenedMenu and this menu react to.
 * selectedCell carries the clicked slot across these asynchronous steps.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.UI;
using PlayFab.ClientModels;

using ElteVan.Mimicry.Seasons;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Ads;
using ElteVan.Mimicry.Ads.Events;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;

using SeasonRewards = ElteVan.Mimicry.Seasons.Rewards.SeasonRewards;
using SeasonReward = ElteVan.Mimicry.Seasons.Rewards.SeasonReward;
using SeasonState = ElteVan.Mimicry.Seasons.Rewards.SeasonState;
using RewardType = ElteVan.Mimicry.Seasons.Rewards.RewardType;
using SeasonTrack = ElteVan.Mimicry.Seasons.Rewards.SeasonTrack;
using RewardStatus = ElteVan.Mimicry.Seasons.Rewards.RewardStatus;
using RewardsManager = ElteVan.Mimicry.Seasons.Rewards.RewardsManager;
#nullable enable

namespace ElteVan.Mimicry.UI.Menus.Seasons.Rewards
{
#pragma warning disable IDE1006 // Naming Styles
    public class SeasonRewardsMenu : BaseMenu
    {
        [SerializeField] private SeasonRewardsCell cellPrefab = default!;
        [SerializeField] private Transform content = default!;
        [SerializeField] private Slider sliderProgress = default!;
        [SerializeField] private RectTransform contentParent = default!;
        [SerializeField] private RectTransform rewardsPanel = default!;
        [SerializeField] private GameObject premiumPanel = default!;
        [SerializeField] private Image premiumIcon = default!;
        [SerializeField] private GameObject activeText = default!;
        [SerializeField] private Timer premiumTimer = default!;
        [SerializeField] private Button buyPremiumButton1 = default!;
        [SerializeField] private Button buyPremiumButton2 = default!;

        /// <summary>
        /// Holds only the per-cell click handlers, so they can be dropped and rebuilt on every
        /// refresh without touching the menu-level subscriptions.
        /// </summary>
        private readonly Subscriptions cellsSubscriptions = new Subscriptions();

        /// <summary>
        /// Matched against the placements from UserService.AdPlacements and against the placement
        /// carried by a rewarded ad result.
        /// </summary>
        private const string SeasonRewardMultiplyPlacementName = "season_reward_multiply_placement";
        /// <summary>
        /// The width of one level row, used for both the slider and the scroll content.
        /// </summary>
        private const int CellSize = 250;

        /// <summary>
        /// Created on the first refresh with one entry per premium reward, then reused afterward.
        /// </summary>
        private SeasonRewardsCell[] cells = null!;
        private SeasonRewardCell selectedCell = null!;

        private GameManager GameManager => Singleton<GameManager>.Instance;
        private AdsManager AdsManager => GameManager.AdsManager;

        private RectTransform rectSlider = null!;

        #region Unity Methods

        protected override void Awake()
        {
            #pragma warning disable IDE0002
            base.Awake();
            // Cached so UpdateRewards can resize the slider without a component lookup on every
            // refresh.
            rectSlider = sliderProgress.GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            subscriptions
                .Add(EventBus.Subscribe<SeasonRewardRewarded>(UpdateRewards))
                .Add(EventBus.Subscribe<ChestRewardRewarded>(UpdateRewards))
                .Add(UserService.HasPremium.Subscribe(UpdateRewards, true))
                .Add(buyPremiumButton1.onClick.Subscribe(OnPremiumClick))
                .Add(buyPremiumButton2.onClick.Subscribe(OnPremiumClick))
                .Add(premiumTimer.onTimerExpired.Subscribe(OnPremiumTimerExpired))
                .Add(EventBus.Subscribe<RewardedAdSucceed>(OnRewardedAdSucceed));
            // Cleared on every enable, so until a slot is clicked, anything reading selectedCell
            // sees null.
            selectedCell = null!;
        }
        #endregion

        private void UpdateRewards()
        {
            UsingLoading(async () =>
            {
                SeasonCursor cursor = await UserService.SeasonCursor.GetValue();
                SeasonState[] seasonsStates = await UserService.SeasonsStates.GetValue();
                int xpSeason = await UserService.XpSeason.GetValue();
                bool hasPremium = await UserService.HasPremium.GetValue();

                SeasonRewards rewards = cursor.season.rewards;

                // Index of the last XP threshold at or below the player's XP, or -1 if none is
                // reached. For example, thresholds 100, 250 and 450 with 300 XP give 1.
                int lastCompletedIndex = rewards.xp.ToList().FindLastIndex(x => x <= xpSeason);

                // Without a state for the current season, both claimed counts stay 0. Two states
                // with the same index would make SingleOrDefault throw.
                SeasonState seasonStates = seasonsStates.SingleOrDefault(x => x.seasonIndex == cursor.index);

                int freeRewardedCount = 0;
                int premiumRewardedCount = 0;

                await UpdateElementsByPremium(hasPremium);
                if (seasonStates != null)
                {
                    freeRewardedCount = seasonStates.freeRewardedCount;
                    premiumRewardedCount = seasonStates.premiumRewardedCount;
                }

                // Rows are created lazily below, so a later refresh only rebinds existing rows.
                if (cells == null)
                {
                    cells = new SeasonRewardsCell[rewards.rewardsPremium.Length];
                }

                // Dropped before rebinding so that repeated refreshes do not stack several click
                // handlers on one button.
                cellsSubscriptions.UnsubscribeAll();
                // Each flag turns true at the first Completed slot of its track, so later
                // Completed slots get isCurrentReward false. For example, with 2 claimed and index
                // 4 as the last completed, only slot 2 is claimable.
                bool isFirstFreeActiveFound = false;
                bool isFirstPremiumActiveFound = false;
                for (int i = 0; i < cells.Length; i++)
                {
                    if (cells[i] == null)
                    {
                        cells[i] = Instantiate(cellPrefab, content);
                    }
                    SeasonRewardsCell cell = cells[i];

                    // The free track may be shorter than the premium one. Surplus free slots are
                    // hidden but still get an index for their background.
                    if(i < rewards.rewardsFree.Length)
                    {
                        RewardStatus freeRewardStatus = GetRewardStatus(i, lastCompletedIndex, freeRewardedCount);
                        cell.FreeCell.SetReward(rewards.rewardsFree[i], freeRewardStatus, hasPremium, !isFirstFreeActiveFound);
                        // cell is declared inside the loop, so each lambda captures its own row.
                        cellsSubscriptions.Add(cell.FreeCell.RewardButton.onClick.Subscribe(() => OnRewardCellClicked(cell.FreeCell)));
                        if (freeRewardStatus == RewardStatus.Completed)
                        {
                            isFirstFreeActiveFound = true;
                        }
                    }
                    else
                    {
                        cell.FreeCell.SetVisible(false);
                    }          
                    cell.FreeCell.SetCellIndex(i);

                    RewardStatus rewardStatus = GetRewardStatus(i, lastCompletedIndex, premiumRewardedCount);

                    cell.PremiumCell.SetReward(rewards.rewardsPremium[i], rewardStatus, hasPremium, !isFirstPremiumActiveFound);
                    cellsSubscriptions.Add(cell.PremiumCell.RewardButton.onClick.Subscribe(() => OnRewardCellClicked(cell.PremiumCell)));
                    cell.PremiumCell.SetCellIndex(i);

                    cell.SetLevel(i + 1);
                    if (rewardStatus == RewardStatus.Completed)
                    {
                        isFirstPremiumActiveFound = true;
                    }

                    // The banner icon copies the last premium reward's icon, after that slot's
                    // SetReward has set it.
                    if (i == rewards.rewardsPremium.Length - 1)
                    {
                        premiumIcon.sprite = cell.PremiumCell.Icon;
                    }
                }
                // For example, thirty rows give a slider 7500 wide and content 7775 wide.
                rectSlider.sizeDelta = new Vector2(cells.Length * CellSize, rectSlider.rect.height);
                contentParent.sizeDelta = new Vector2(275 + cells.Length * CellSize, 0);

                SetProgressSlider(xpSeason, lastCompletedIndex, rewards.xp);
            });
        }

        private RewardStatus GetRewardStatus(int index, int lastCompletedIndex, int rewardedCount)
        {
            // The claimed count takes precedence over XP. The first rewardedCount slots are
            // Rewarded regardless of XP. Later slots are Initial past lastCompletedIndex and
            // Completed up to it.
            if (index < rewardedCount)
            {
                return RewardStatus.Rewarded;
            }
            else if (index > lastCompletedIndex)
            {
                return RewardStatus.Initial; ;
            }
            else
            {
                return RewardStatus.Completed;
            }
        }

        private void SetProgressSlider(int xpSeason, int lastCompletedIndex, int[] xpArray)
        {
            // With every level reached, the slider is set to the level count and the interpolation
            // below is skipped, because that step would read past the end of the array.
            if (lastCompletedIndex == xpArray.Length - 1)
            {
                sliderProgress.value = lastCompletedIndex + 1;
                return;
            }

            // Before the first threshold is reached, the previous XP counts as 0.
            int lastCompletedXP = lastCompletedIndex >= 0 ? xpArray[lastCompletedIndex] : 0;
            int nextCompletedXP = xpArray[lastCompletedIndex + 1];

            sliderProgress.maxValue = xpArray.Length;
            // Whole levels plus the fraction of progress toward the next one. For example,
            // thresholds 100, 250 and 450 with 300 XP give 2 + 50/200 = 2.25 of 3.
            sliderProgress.value = lastCompletedIndex + 1 + (float)(xpSeason - lastCompletedXP) / (float)(nextCompletedXP - lastCompletedXP);
        }

        private async Task UpdateElementsByPremium(bool hasPremium)
        {
            // The buy panel and first buy button show only without premium, and the active label
            // only with it.
            premiumPanel.SetActive(!hasPremium);
            buyPremiumButton1.gameObject.SetActive(!hasPremium);

            activeText.SetActive(hasPremium);
            if (hasPremium)
            {
                // Sets the right and top insets equal to the left and bottom ones.
                rewardsPanel.offsetMax = -rewardsPanel.offsetMin;
                // The remaining time is the membership expiration minus the current UTC time.
                TimeSpan timeleftToEnd = (await UserService.PremiumMembership.GetValue()).MembershipExpiration - DateTime.UtcNow;
                premiumTimer.StartTimer(timeleftToEnd, TimerFormat.PremiumTimer);
            }
            else
            {
                premiumTimer.StopTimer();
            }
        }

        private void OnPremiumClick()
        {
            router.Push("/premium", Router.GetOptionsArguments(NavigationOptions.NoFade));
        }

        private static async void OnPremiumTimerExpired()
        {
            // Receipts are revalidated one second after the premium countdown ends.
            await Task.Delay(1000);
            await UserService.TryValidateLastReceipts();
        }

        private void OnRewardCellClicked(SeasonRewardCell cell)
        {
            // Stored because RewardSeason and the ad callback read the slot later, after awaits or
            // after the ad finishes.
            selectedCell = cell;
            UsingLoading(async () =>
            {
                //Do not show RewardedAd for Premium member.
                SeasonTrack currentCell = selectedCell.SeasonTrack;
                SeasonReward currentReward = selectedCell.Reward;

                // Only free-track rewards of a multipliable type can involve an ad. Every other
                // reward is claimed directly.
                if (currentCell == SeasonTrack.Free && RewardsManager.MultipliableRewardTypes.Contains(currentReward.type))
                {
                    AdPlacementDetails[] adPlacements = await UserService.AdPlacements.GetValue();

                    // Single throws unless exactly one placement has this name.
                    AdPlacementDetails adPlacement = adPlacements.Single(placement => placement.PlacementName == SeasonRewardMultiplyPlacementName);

                    if (adPlacement.PlacementViewsRemaining != 0)
                    {
                        // With ads disabled, the ad success path runs directly and still calls
                        // RewardAdActivity before claiming.
                        if (AdsManager.IsNoAds)
                        {
                            OnRewardedAdSucceed(adPlacement);
                            return;
                        }

                        // On Standalone builds, or when no ad is loaded or the confirmation is
                        // declined, the reward is claimed plainly. After an ad is shown, the claim
                        // waits for RewardedAdSucceed.
                        if (GameManager.Platform != Utility.Platform.Standalone && AdsManager.RewardedIsLoaded() && await ConfirmRewardMultiply())
                        {
                            AdsManager.ShowRewardedAd(adPlacement);
                            return;
                        }
                    }
                }

                RewardSeason();
            });
        }

        private Task<bool> ConfirmRewardMultiply()
        {
            return Confirmation.Confirm(Strings.multiplyRewardTitle, Strings.multiplyRewardDescription);
        }

        private void OnRewardedAdSucceed(RewardedAdSucceed args)
        {
            OnRewardedAdSucceed(args.placement);
        }

        private void OnRewardedAdSucceed(AdPlacementDetails adPlacement)
        {
            // Ad results for any other placement are ignored here.
            if (adPlacement.PlacementName == SeasonRewardMultiplyPlacementName)
            {
                UsingLoading(async () =>
                {
                    // Awaited so that the claim starts only after the ad activity call completes.
                    await UserService.RewardAdActivity(adPlacement);
                    RewardSeason();
                });
            }
        }

        private void RewardSeason()
        {
            UsingLoading(async () =>
            {
                // The slot data is read before the await, from whichever slot was last clicked.
                SeasonReward currentReward = selectedCell.Reward;
                SeasonTrack currentTrack = selectedCell.SeasonTrack;
                int currentIndex = selectedCell.CellIndex;
                Sprite icon = selectedCell.Icon;

                SeasonReward[] rewards = await UserService.RewardSeason(currentTrack, currentIndex);

                // A null or empty result dispatches nothing and leaves the grid as it was.
                if (rewards != null && rewards.Length != 0)
                {
                    if (rewards.Length > 1)
                    {
                        // A multi-reward result is shown as a chest. Its type is parsed from the
                        // reward id by enum name, falling back to Opponent when the id matches no
                        // member.
                        ChestType type = Enum.TryParse(currentReward.id, out ChestType result) ? result : ChestType.Opponent;

                        // ChestOpenedMenu reacts by starting its reveal sequence, and this menu's
                        // own subscription refreshes the grid.
                        EventBus.Dispatch(new ChestRewardRewarded(type, rewards));
                    }
                    else
                    {
                        EventBus.Dispatch(new SeasonRewardRewarded(rewards[0]));
                        // The notification shows the amount as text with the slot's icon, and it
                        // is started without being awaited.
                        SceneSingleton<RewardNotification>.Instance.Show(rewards[0].amount.ToString(), icon).DontWait();
                    }
                    //track only the season reward goal completion
                    if ((currentIndex + 1) % 5 == 0)
                    {
                        // Sent for indices 4, 9, 14 and so on. For example, index 9 on the premium
                        // track gives season_reward_Premium with level_10.
                        EventBus.Dispatch(new UserEvent($"season_reward_{currentTrack:G}", $"level_{currentIndex + 1}"));
                    }
                }
            });
        }
    }
#pragma warning restore IDE1006 // Naming Styles
}
