/*
 * Shows a modal panel for one chest: its title, icon, reward cells, gold price, unlock duration or
 * countdown, and the action buttons that apply. The panel has two modes. ShowInfo(Chest,
 * ChestConfig) sets currentChest for a chest the player already holds. ShowInfo(ShopItemInfo) sets
 * chestItem for a chest sold in the shop. Each clears the other field, and UpdateInfo and
 * BuyButtonClick branch on which one is set. Server calls from clicks go through
 * ProcessingButtonClick, which wraps them in the loading indicator and turns failures into alerts.
 * Subscriptions taken in OnEnable are released in OnDisable, so chest-state and premium pushes
 * refresh the panel only while it is visible.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Ads;
using ElteVan.Mimicry.Ads.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Events;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Logging;
using I2.Loc;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Seasons.Chests.ChestInfo
{
    public class ChestInfoNotification : SceneSingleton<ChestInfoNotification>
    {
        [SerializeField] private Routing.Router router;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button overlayButton;
        
        /// <summary>
        /// Filled in ascending chance order with a step of 1 or 2, so the array must be long enough
        /// for the widest layout, e.g. two plain rewards at step 2 use cells 0 and 2.
        /// </summary>
        [SerializeField] private ChestRewardInfo[] cells;
        [SerializeField] private BigChestRewardInfo bigCell;

        [SerializeField] private Localize title;
        [SerializeField] private Image chestIcon;

        [SerializeField] private TMP_Text priceText;
        
        [SerializeField] private TMP_Text durationText;
        
        [SerializeField] private TMP_Text adsCountText;
        
        [SerializeField] private LocalizedString adsCountTerm;

        [SerializeField] private Button openButton;
        [SerializeField] private Button unlockButton;
        [SerializeField] private Button queueButton;
        
        [SerializeField] private Button adsButton;

        [SerializeField] private Button premiumButton;

        [SerializeField] private GameObject premiumPanel;
        [SerializeField] private GameObject freeCrateMessage;

        [SerializeField] private Timer timer;

        [SerializeField] private CurrencyInfo goldInfo;

        /// <summary>
        /// Maps each sellable chest type to its shop item; ShowInfo(ShopItemInfo) uses Single, so
        /// each shop item must appear exactly once.
        /// </summary>
        [SerializeField] private ChestShopInfo[] chestShopInfos;

        private const string PLACEMENT = "chest_speed_up_placement";

        private ChestConfig currentConfig;

        private Chest currentChest;
        /// <summary>
        /// All held game chests, which CheckQueueSettings scans to see whether another chest is
        /// already opening or queued.
        /// </summary>
        private Chest[] gameChests;

        private PlayFab.ClientModels.AdPlacementDetails currentPlacement;

        private RewardInfo chestInfo;
        /// <summary>
        /// Non-null only in shop mode; a held chest leaves this null and sets currentChest instead.
        /// </summary>
        private GameItem chestItem;

        private bool hasPremium;

        /// <summary>
        /// Set by the ChestRewardRewarded event during a shop purchase and reset by the shop
        /// ShowInfo, because ProcessingButtonClick returns normally even when the purchase fails.
        /// </summary>
        private bool successPurchase;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private AdsManager AdsManager => GameManager.Instance.AdsManager;
        private RewardsManager RewardsManager => RewardsManager.Instance;
        private LoadingIndicator LoadingIndicator => LoadingIndicator.Instance;
        private DefaultAlert Alert => DefaultAlert.Instance;
        private Utility.Localization.LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;

        public override void OnEnable()
        {
            base.OnEnable();

            subscriptions
                .Add(closeButton.onClick.Subscribe(Hide))
                .Add(overlayButton.onClick.Subscribe(Hide))
                .Add(openButton.onClick.Subscribe(BuyButtonClick))
                .Add(unlockButton.onClick.Subscribe(UnlockButtonClick))
                .Add(queueButton.onClick.Subscribe(QueueButtonClick))
                .Add(premiumButton.onClick.Subscribe(PremiumButtonClick))
                .Add(UserService.ChestsState.Subscribe(UpdateChestState))
                .Add(UserService.HasPremium.Subscribe(UpdatePremium, true))
                .Add(EventBus.Subscribe<RewardedAdSucceed>(OnRewardedAdSucceed))
                .Add(EventBus.Subscribe<ChestRewardRewarded>(e =>
                {
                    // Only shop purchases are recorded here; held chests are refreshed through the
                    // chests-state subscription instead.
                    if (chestItem != null) successPurchase = true;
                }))
                .Add(timer.onTimerExpired.Subscribe(DisableButtons));
        }
        
        #region Click Events

        /// <summary>
        /// In shop mode this buys the item and closes the panel only if the reward event arrived
        /// meanwhile. In held mode it pays gold to open the chest by id.
        /// </summary>
        private async Task BuyButtonClick()
        {
            if (chestItem != null)
            {
                await ProcessingButtonClick(UserService.PurchaseItem(chestItem));

                if (successPurchase)
                {
                    Hide();
                }

                return;
            }
            
            await ProcessingButtonClick(UserService.BuyGameChest(currentChest.id));
        }
        
        private async Task UnlockButtonClick()
        {
            await ProcessingButtonClick(UserService.UnlockGameChest(currentChest.id));
        }
        
        private async Task QueueButtonClick()
        {
            await ProcessingButtonClick(UserService.EnqueueGameChest(currentChest.id));
        }

        /// <summary>
        /// The task is already running when it is passed in, so this only awaits it. Every
        /// exception is logged and shown to the user rather than rethrown.
        /// </summary>
        private async Task ProcessingButtonClick(Task task)
        {
            try
            {
                LoadingIndicator.Show();
                await task;
            }
            catch (PlayFabScriptExecutionException e) when (e.ErrorCode == PlayFabErrorCode.InsufficientFunds)
            {
                logger.Error(e);
                await OnInsufficientFunds(goldInfo);
                
                return;
            }
            catch (Exception e)
            {
                logger.Error(e);
                await Alert.Show(Strings.unknownError);

                return;
            }
            finally
            {
                LoadingIndicator.Hide();
            }
        }
        
        private void PremiumButtonClick()
        {
            router.Push("/premium", Routing.Router.GetOptionsArguments(NavigationOptions.NoFade));
        }
        
        private void AdsButtonClick()
        {
            AdsManager.ShowRewardedAd(currentPlacement);
        }

        /// <summary>
        /// After the ad reward is credited, the time-reduced notice appears only if the held chest
        /// is currently unlocking.
        /// </summary>
        private async void OnRewardedAdSucceed()
        {
            try
            {
                LoadingIndicator.Show();

                await UserService.RewardAdActivity(currentPlacement);

                if (currentChest.status == ChestStatus.Opening)
                    await Notification.Instance.Show(GameManager.Instance.LocalizedStrings.chestUnlockingTimeReduced, 2f);
            }
            finally
            {
                LoadingIndicator.Hide();
            }
        }
        
        /// <summary>
        /// Confirming opens the coins shop on this currency's tab and closes the panel.
        /// </summary>
        private async Task OnInsufficientFunds(CurrencyInfo currency)
        {

            if (await InsufficientFundsConfirmation.Instance.Confirm(currency.notEnoughTitle,
                currency.notEnoughDescription))
            {
                router.Push($"{"/coins"}#{currency.coinsShopTab}");
                Hide();
            }
        }
        
        #endregion
        
        #region Open
        
        /// <summary>
        /// Fields are assigned before SetActive(true), so handlers triggered by OnEnable already
        /// see the new chest and premium state.
        /// </summary>
        public async void ShowInfo(Chest chest, ChestConfig config)
        {
            LoadingIndicator.Show();
            
            var chestsState = await UserService.ChestsState.GetValue();
        
            hasPremium = await UserService.HasPremium.GetValue();
        
            currentConfig = config;
            currentChest = chest;
            
            gameChests = chestsState.game;

            // The reward lookup key is the enum member's name, e.g. a chest type named Gold gives
            // "Gold".
            chestInfo = RewardsManager.GetRewardInfo(RewardType.Chest, currentChest.type.ToString("G"));
            // Clearing chestItem selects the held-chest branches in UpdateInfo and BuyButtonClick.
            chestItem = null;
        
            gameObject.SetActive(true);
        
            UpdateInfo();
            LoadingIndicator.Hide();
        }

        public async void ShowInfo(ShopItemInfo chestShopInfo)
        {
            LoadingIndicator.Show();

            var chestsConfigs = await UserService.ChestsConfigs.GetValue();
            
            // Single throws if the shop item is missing or duplicated; the same applies to the
            // config and game-item lookups below.
            var chestType = chestShopInfos.Single(x => x.info == chestShopInfo).type;

            currentConfig = chestsConfigs.Single(x => x.type == chestType);
            
            chestInfo = RewardsManager.GetRewardInfo(RewardType.Chest, chestType.ToString("G"));

            var gameItems = await UserService.GameItems.GetValue();
            
            chestItem = gameItems.Single(x => x.info == chestShopInfo);
            // With currentChest null, UpdatePremium and UpdateChestState return early, so shop
            // mode ignores those pushes.
            currentChest = null;

            successPurchase = false;
            
            gameObject.SetActive(true);
            
            UpdateInfo();
            LoadingIndicator.Hide();
        }

        /// <summary>
        /// Premium status matters only for held chests, where it controls the queue button and the
        /// premium panel.
        /// </summary>
        private async void UpdatePremium()
        {
            if (currentChest == null) return;
            
            hasPremium = await UserService.HasPremium.GetValue();
            
            UpdateInfo();
        }

        private async void UpdateChestState()
        {
            // Chests of the Unknown type (the free crate) have no actions to refresh.
            if (currentChest == null || currentChest.type == ChestType.Unknown) return;

            await Task.Delay(100);
            
            var chestsState = await UserService.ChestsState.GetValue();
            gameChests = chestsState.game;

            // The free chest is appended so the current chest is found whether it is a game chest
            // or the free one. Nulls are skipped, and Single throws if the id is absent or
            // repeated.
            currentChest = gameChests.Append(chestsState.free).Single(x => x != null && x.id == currentChest.id);
            
            // An opened chest closes the panel and broadcasts its id so listeners can handle the
            // opening.
            if (currentChest.status == ChestStatus.Opened)
            {
                Hide();
                
                EventBus.Dispatch(new ChestOpened(currentChest.id));
            }
            else
            {
                UpdateInfo();
            }
        }

        private void UpdatePlacement(PlayFab.ClientModels.AdPlacementDetails[] placements)
        {
            currentPlacement = placements.Single(x => x.PlacementName == PLACEMENT);
        }

        #endregion
        
        #region Update

        /// <summary>
        /// Every refresh first hides all buttons and panels and stops the timer, then re-enables
        /// only what the current mode and chest status allow.
        /// </summary>
        private void UpdateInfo()
        {
            title.Term = chestInfo.NameTerm;
            chestIcon.sprite = chestInfo.icon;
            
            DisableButtons();

            premiumPanel.SetActive(false);
            
            freeCrateMessage.SetActive(false);

            timer.StopTimer();

            if (chestItem != null)
            {
                priceText.text = chestItem.price.amount.ToString();

                openButton.gameObject.SetActive(true);
            }
            else if (currentChest.type != ChestType.Unknown)
            {
                // An empty open time means unlocking never started; the duration is in
                // milliseconds, e.g. 3600000 shows as one hour.
                if (string.IsNullOrEmpty(currentChest.openTime))
                {
                    unlockButton.gameObject.SetActive(true);
                    
                    durationText.text = TimeSpan.FromMilliseconds(currentChest.duration).ToChestUnlockString();
                }
                else if (currentChest.status == ChestStatus.Opening)
                {
                    // The remaining time is the parsed open time minus the local clock; the timer
                    // counts it down.
                    var endTime = DateTime.Parse(currentChest.openTime) - DateTime.Now;
                    
                    timer.StartTimer(endTime, TimerFormat.ChestTimer);
                }
                
                // Opening with gold is offered only when the config defines a duration-per-gold
                // rate, from which the chest computes its price.
                if (currentConfig.durationPerGold != null)
                {
                    priceText.text = currentChest.GetOpenPrice(currentConfig.durationPerGold.Value);

                    openButton.gameObject.SetActive(true);
                }

                // Runs after the unlock button may have been shown, since it can hide it again.
                CheckQueueSettings();
            }
            else
            {
                // Unknown-type chests show the free crate message and no action buttons.
                freeCrateMessage.SetActive(true);
            }

            cells.ForEach(x => x.SetActive(false));
            bigCell.SetActive(false);

            int index = 0;
            // More than two rewards fill consecutive cells; one or two rewards use every other
            // cell, e.g. cells 0 and 2.
            int iterationCount = currentConfig.rewards.Length > 2 ? 1 : 2;
            
            foreach (var rewardConfig in currentConfig.rewards.OrderBy(x => x.chance))
            {
                // Or-type rewards go to the single big cell without advancing the index, so a
                // later Or reward replaces an earlier one.
                if (rewardConfig.type == RewardConfigType.Or)
                {
                    bigCell.SetRewardConfig(rewardConfig);
                    bigCell.SetActive(true);
                    
                    continue;
                }
                
                cells[index].SetRewardConfig(rewardConfig);
                cells[index].SetActive(true);

                index += iterationCount;
            }
        }

        private void DisableButtons()
        {
            openButton.gameObject.SetActive(false);
            unlockButton.gameObject.SetActive(false);
            adsButton.gameObject.SetActive(false);
            queueButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only one chest may unlock at a time. A premium user may queue one closed chest while
        /// another unlocks, and a non-premium user sees the premium panel in that same situation
        /// instead.
        /// </summary>
        private void CheckQueueSettings()
        {
            var hasChestOpening = gameChests.Any(x => x != null && x.status == ChestStatus.Opening);
            var hasChestQueued = gameChests.Any(x => x != null && x.status == ChestStatus.Queued);
            
            // activeSelf keeps the button hidden if UpdateInfo never showed it; this can only
            // remove it.
            unlockButton.gameObject.SetActive(unlockButton.gameObject.activeSelf && !hasChestOpening);
            
            queueButton.gameObject.SetActive(
                hasPremium && currentChest.status == ChestStatus.Closed && hasChestOpening && !hasChestQueued);

            premiumPanel.SetActive(!hasPremium && currentChest.status == ChestStatus.Closed && hasChestOpening);
        }
        
        #endregion

        /// <summary>
        /// Deactivating triggers OnDisable, which drops every subscription.
        /// </summary>
        private void Hide()
        {
            gameObject.SetActive(false);
        }

        public override void OnDisable()
        {
            base.OnDisable();
            
            subscriptions.UnsubscribeAll();
        }
    }
}
