/*
 * Drives one chest slot in the main menu. SetChest stores the chest and its config, shows the
 * icon, duration and gold price, starts the countdown for an opening chest, and switches on the
 * objects for the chest's status. Clear blanks the slot so the panel can treat it as empty again.
 * Clicking claims an opened chest's rewards from the server and shows the info notification for
 * any other status. A claim that returns rewards is broadcast as a ChestRewardRewarded event.
 */
namespace ElteVan.Mimicry.UI.Menus.Seasons.Chests.MainMenu
{
    using System;
    using System.Linq;
    using ElteVan.Mimicry.Seasons.Chests;
    using ElteVan.Mimicry.Seasons.Events;
    using ElteVan.Mimicry.Seasons.Rewards;
    using ElteVan.Mimicry.UI.Menus.Components;
    using ElteVan.Mimicry.UI.Menus.Seasons.Chests.ChestInfo;
    using ElteVan.Mimicry.User;
    using ElteVan.Mimicry.Utility;
    using ElteVan.Mimicry.Utility.Events;
    using ElteVan.Mimicry.Utility.Events.Subscriptions;
    using ElteVan.Mimicry.Utility.Extensions;
    using I2.Loc;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class ChestCell : MonoBehaviour
    {
        [SerializeField] private GameObject content;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Timer timer;
        [SerializeField] private Image icon;
        [SerializeField] private Button buttonOpen;
        [SerializeField] private TMP_Text durationText;
        [SerializeField] private TMP_Text priceText;
        [SerializeField] private Localize labelText;
        [SerializeField] private GameObject label;
        /// <summary>
        /// Each entry holds the objects and background color for one status. At most one entry may
        /// match a status, because SingleOrDefault throws on duplicates.
        /// </summary>
        [SerializeField] private ElementChestStatus[] elementsChestStatuses;

        private RewardsManager RewardsManager => SceneSingleton<RewardsManager>.Instance;
        private LoadingIndicator LoadingIndicator => SceneSingleton<LoadingIndicator>.Instance;

        private ChestConfig ChestConfig { get; set; }

        public Chest Chest { get; private set; }

        public Timer Timer => this.timer;

        /// <summary>
        /// The subscription is created only on the first SetChest, so refilling the cell never
        /// stacks click handlers. OnDestroy releases it.
        /// </summary>
        private ISubscription buttonSubscription;

        public void SetChest(Chest chest, ChestConfig config)
        {
            this.Chest = chest;
            this.ChestConfig = config;

            this.content.SetActive(true);

            // Chest icons are looked up by the chest type's enum name, which the "G" format
            // produces.
            var rewardInfo = this.RewardsManager.GetRewardInfo(RewardType.Chest, chest.type.ToString("G"));
            this.icon.sprite = rewardInfo.icon;

            if (this.buttonSubscription == null)
            {
                this.buttonSubscription = this.buttonOpen.onClick.Subscribe(OnOpenClick);
            }

            // Free chests get no duration or price text. Other chests show their duration, given
            // in milliseconds, and show a price only when the config defines durationPerGold.
            if (chest.type != ChestType.Free)
            {
                this.durationText.text = TimeSpan.FromMilliseconds(chest.duration).ToChestUnlockString();

                if (this.ChestConfig.durationPerGold.HasValue)
                {
                    this.priceText.text = this.Chest.GetOpenPrice(this.ChestConfig.durationPerGold.Value);
                }
            }

            this.UpdateTimer();
            this.UpdateElementsByStatus();
        }

        public void Clear()
        {
            this.Chest = null;
            this.ChestConfig = null;

            this.content.SetActive(false);
        }

        public bool IsEmptyCell() => this.Chest == null;

        public void SetLabelTerm(string term)
        {
            this.labelText.Term = term;
        }
        public void SetActiveLabel(bool active)
        {
            this.label.SetActive(active);
        }

        /// <summary>
        /// Any status other than Opening stops the timer. An opening chest counts down from its
        /// openTime minus the local time now, so an openTime 10 minutes ahead starts a 10-minute
        /// countdown. A null openTime leaves the timer as it was.
        /// </summary>
        private void UpdateTimer()
        {
            if (this.Chest.status != ChestStatus.Opening)
            {
                this.timer.StopTimer();
                return;
            }

            if (this.Chest.openTime != null)
            {
                var time = DateTime.Parse(this.Chest.openTime) - DateTime.Now;
                this.timer.StartTimer(time, TimerFormat.ChestTimer);
            }
        }

        private void UpdateElementsByStatus()
        {
            // Every status group is hidden first, so only the matching group ends up visible. With
            // no matching entry nothing is shown and the background color keeps its previous
            // value.
            this.elementsChestStatuses.ForEach(x => x.objects.SetActive(false));

            var stateElement = this.elementsChestStatuses.SingleOrDefault(x => x.status == this.Chest.status);

            if (stateElement != null)
            {
                stateElement.objects.SetActive(true);
                this.backgroundImage.color = stateElement.backgroundColor;
            }
        }

        /// <summary>
        /// Only an opened chest is claimed directly. Every other status opens the info notification
        /// for this chest and config.
        /// </summary>
        private void OnOpenClick()
        {
            if (this.Chest.status == ChestStatus.Opened)
            {
                OpenChest();
                return;
            }

            SceneSingleton<ChestInfoNotification>.Instance.ShowInfo(this.Chest, this.ChestConfig);
        }

        /// <summary>
        /// The chest type is read before the await, so the dispatched event uses it even if the
        /// cell is cleared meanwhile. The finally block hides the loading indicator whether the
        /// server call returns or throws. A null reward result dispatches nothing.
        /// </summary>
        public async void OpenChest()
        {
            try
            {
                this.LoadingIndicator.Show();

                var chestType = this.Chest.type;
                var rewards = chestType == ChestType.Free
                    ? await UserService.RewardFreeChest(this.Chest.id)
                    : await UserService.RewardGameChest(this.Chest.id);

                if (rewards != null)
                {
                    EventBus.Dispatch(new ChestRewardRewarded(chestType, rewards));
                }
            }
            finally
            {
                this.LoadingIndicator.Hide();
            }
        }

        private void OnDestroy()
        {
            this.buttonSubscription?.Unsubscribe();
        }
    }

    /// <summary>
    /// Being serializable lets these entries be edited as a list on the cell in the inspector.
    /// </summary>
    [Serializable]
    public class ElementChestStatus
    {
        public ChestStatus status;

        public Color backgroundColor;

        public GameObject[] objects;
    }
}
