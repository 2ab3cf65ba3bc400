/*
 * Shows the rewarded-ad placements as a row of cells, marks the ones already used up, and lets the
 * player watch the next ad. Show loads the placements from UserService, lays out the cells, then
 * waits for the attached Alert to close. The same layout reruns whenever UserService publishes new
 * placements while this is enabled. currentPlacement is set during layout and is what the watch
 * button plays and what is reported when a RewardedAdSucceed event arrives. After that report, the
 * player's rewards are reloaded.
 */
using ElteVan.Mimicry.Ads;
using ElteVan.Mimicry.Ads.Events;
using ElteVan.Mimicry.Seasons.Events;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using I2.Loc;
using PlayFab.ClientModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    [RequireComponent(typeof(Alert))]
    public class AdRewardsAlert : SceneSingleton<AdRewardsAlert>
    {
        /// <summary>
        /// Cells are laid out in this order, and each cell's placementName must match exactly one
        /// of the placements.
        /// </summary>
        [SerializeField] private AdPlacementCell[] cells;

        [SerializeField] private Slider progressBackSlider;
        [SerializeField] private Slider progressSlider;
        [SerializeField] private Slider tailBackSlider;
        [SerializeField] private TMP_Text timerText;

        [SerializeField] private Button watchButton;

        private Alert alert;

        /// <summary>
        /// Added to the count of used-up cells to place the progress fill: 2 used cells give 1.64,
        /// and none gives -0.36, which is clamped up to 0.
        /// </summary>
        private readonly float progressSliderValueOffset = -0.36f;
        private readonly Color backImageColorNormal = Color.white;
        private readonly Color backImageColorDisabled = "#7A7A7A".ParseColor();

        private readonly Subscriptions subscriptions = new Subscriptions();

        private static AdsManager AdsManager => Singleton<ElteVan.Mimicry.Game.GameManager>.Instance.AdsManager;
        private static RewardsManager RewardsManager => SceneSingleton<RewardsManager>.Instance;
        private static LoadingIndicator LoadingIndicator => SceneSingleton<LoadingIndicator>.Instance;
        private static DefaultAlert Alert => SceneSingleton<DefaultAlert>.Instance;

        private static Utility.Localization.LocalizedStrings Strings => Singleton<ElteVan.Mimicry.Game.GameManager>.Instance.LocalizedStrings;

        /// <summary>
        /// The first placement after the leading used-up ones. It is null when every cell is used
        /// up or while a reward is being reported.
        /// </summary>
        private AdPlacementDetails currentPlacement;

        /// <summary>
        /// Any failure, including a placement name that is missing or duplicated during layout,
        /// hides the loading indicator and shows an error alert instead of this popup. The returned
        /// task completes once the shown alert is closed.
        /// </summary>
        public async Task Show()
        {
            try
            {
                LoadingIndicator.Show();

                UpdatePlacementCells(await UserService.AdPlacements.GetValue());

                LoadingIndicator.Hide();

                if (!alert) alert = GetComponent<Alert>();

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

        public override void OnEnable()
        {
            base.OnEnable();

            // Handlers are added on each enable and all removed in OnDisable, so they are never
            // registered twice.
            subscriptions.Add(UserService.AdPlacements.Subscribe(UpdatePlacementCells))
                .Add(watchButton.onClick.Subscribe(OnWatchButtonClicked))
                .Add(EventBus.Subscribe<RewardedAdSucceed>(OnRewardedAdSucceed));
        }

        private void Update()
        {
            // Checked every frame, so the button turns on by itself once the ads manager reports a
            // loaded rewarded ad.
            watchButton.interactable = currentPlacement != null && AdsManager.RewardedIsLoaded();
        }

        /// <summary>
        /// Cells fall into three runs: a leading run of placements with zero views left, shown
        /// checked, then one current placement, then the rest, shown unchecked. With views left of
        /// 0, 0, 2 across three cells, the first two are checked, the third becomes current and the
        /// slider gets 1.64. A zero-view cell after the current one still shows unchecked.
        /// </summary>
        private void UpdatePlacementCells(AdPlacementDetails[] placements)
        {
            int lastHiddenCellIndex = 0;

            double resetMinutes = 0;

            for (; lastHiddenCellIndex < cells.Length; lastHiddenCellIndex++)
            {
                AdPlacementCell cell = cells[lastHiddenCellIndex];

                // Single throws if no placement, or more than one, has this name.
                AdPlacementDetails placement = placements.Single(x => x.PlacementName == cell.placementName);

                if (placement.PlacementViewsRemaining == 0)
                {
                    UpdatePlacementCell(cell, placement, true);

                    // Each later non-null value overwrites the earlier one, so the timer uses the
                    // last cell, in order, whose placement has reset minutes.
                    resetMinutes = placement.PlacementViewsResetMinutes ?? resetMinutes;
                }
                else
                    break;
            }

            progressSlider.value = Mathf.Clamp(lastHiddenCellIndex + progressSliderValueOffset, 0, progressSlider.maxValue);
            // When every cell is used up, the progress sliders hide and the reset timer shows
            // instead.
            progressSlider.gameObject.SetActive(lastHiddenCellIndex < cells.Length);
            progressBackSlider.gameObject.SetActive(lastHiddenCellIndex < cells.Length);

            tailBackSlider.gameObject.SetActive(lastHiddenCellIndex < cells.Length);
            timerText.gameObject.SetActive(lastHiddenCellIndex == cells.Length);

            if (lastHiddenCellIndex < cells.Length)
            {
                AdPlacementCell cell = cells[lastHiddenCellIndex];

                currentPlacement = placements.Single(x => x.PlacementName == cell.placementName);

                UpdatePlacementCell(cell, currentPlacement, false);

                resetMinutes = currentPlacement.PlacementViewsResetMinutes ?? resetMinutes;

                // Steps past the current cell so the final loop starts after it.
                lastHiddenCellIndex++;
            }
            else currentPlacement = null;

            for (; lastHiddenCellIndex < cells.Length; lastHiddenCellIndex++)
            {
                AdPlacementCell cell = cells[lastHiddenCellIndex];

                var placement = placements.Single(x => x.PlacementName == cell.placementName);

                UpdatePlacementCell(cell, placement, false);

                resetMinutes = placement.PlacementViewsResetMinutes ?? resetMinutes;
            }

            var resetTime = TimeSpan.FromMinutes(resetMinutes);

            // Hours include whole days, so a reset of 1500 minutes (25 h) shows as 25 h 0
            // min.
            timerText.text = string.Format(Strings.adRewardTimer, (int)resetTime.TotalHours, resetTime.Minutes);
        }

        /// <summary>
        /// A reward name must parse to exactly one reward. An amount above 1 shows as a count such
        /// as "x3"; otherwise the localized reward name is shown. Without a reward name, the text
        /// and icon are hidden.
        /// </summary>
        private void UpdatePlacementCell(AdPlacementCell cell, AdPlacementDetails placement, bool isChecked)
        {
            if (placement.RewardName != null)
            {
                var reward = SeasonReward.Parse(placement.RewardName).Single();

                var rewardInfo = RewardsManager.GetRewardInfo(reward.type, reward.id);

                cell.rewardText.text = reward.amount > 1 ? $"x{reward.amount}" : LocalizationManager.GetTranslation(rewardInfo.NameTerm);
                cell.rewardText.gameObject.SetActive(true);

                cell.rewardImage.sprite = rewardInfo.icon;
                cell.rewardImage.gameObject.SetActive(true);
            }
            else
            {
                cell.rewardText.gameObject.SetActive(false);
                cell.rewardImage.gameObject.SetActive(false);
            }

            cell.checkedImage.gameObject.SetActive(isChecked);

            // backImage is optional on a cell.
            if (cell.backImage)
                cell.backImage.color = isChecked ? backImageColorDisabled : backImageColorNormal;
        }

        private void OnWatchButtonClicked()
        {
            if (currentPlacement == null) return;

            AdsManager.ShowRewardedAd(currentPlacement);
        }

        /// <summary>
        /// Clears currentPlacement before the server calls, so Update disables the watch button and
        /// clicks are ignored meanwhile. The activity is recorded first, then the ad rewards are
        /// consumed and broadcast, then the rewards are reloaded. An error at any step skips the
        /// later steps and shows an alert. The loading indicator is hidden on every path.
        /// </summary>
        private async void OnRewardedAdSucceed()
        {
            var placement = currentPlacement;

            currentPlacement = null;

            try
            {
                LoadingIndicator.Show();

                await UserService.RewardAdActivity(placement);

                EventBus.Dispatch(new ExpandedRewardsRewarded(await PlayFabFunctions.ConsumeAdRewards()));

                await UserService.UpdateRewards();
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

        public override void OnDisable()
        {
            base.OnDisable();

            subscriptions.UnsubscribeAll();
        }
    }
}
