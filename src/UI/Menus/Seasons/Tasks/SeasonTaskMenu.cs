/*
 * A tab that lists daily tasks, split into today's tasks and earlier ones, the latter sharing a
 * container with a premium banner. It rebuilds every row when the task data or premium status
 * changes, or when a task reward is claimed. Each row's handlers are tracked so they can be
 * dropped on rebuild. Replacing a task asks for confirmation, then either grants the replacement
 * directly when ads are off or shows a rewarded ad whose success event grants it. Update watches
 * ad readiness and enables or disables today's replace buttons as it changes.
 */
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Ads;
using ElteVan.Mimicry.Ads.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Seasons.Events;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Seasons.Tasks;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using TaskStatus = ElteVan.Mimicry.Seasons.Tasks.TaskStatus;

namespace ElteVan.Mimicry.UI.Menus.Seasons.Tasks
{
    public class SeasonTaskMenu : TabMenu
    {
        /// <summary>
        /// Combined with the task level's name to find the ad placement, so a level named Premium
        /// maps to "task_replace_placement_Premium".
        /// </summary>
        private const string TaskReplacePlacementPrefix = "task_replace_placement_";

        /// <summary>
        /// Holds handlers for the current rows only, separate from the menu's subscriptions, so a
        /// rebuild can drop them without touching menu-level handlers.
        /// </summary>
        private readonly Subscriptions taskSubscriptions = new Subscriptions();

        [SerializeField] private SeasonTaskItem taskPrefab;
        [SerializeField] private SeasonPremiumTaskItem premiumTaskPrefab;
        [SerializeField] private GameObject bannerPremium;
        [SerializeField] private Button bannerPremiumButton;
        [SerializeField] private Transform contentYesterdayTask;
        [SerializeField] private Transform contentTodayTask;

        /// <summary>
        /// Set on each rebuild and compared in Update, so buttons are only touched when readiness
        /// changes.
        /// </summary>
        private bool isReplacementReady;

        private static GameManager GameManager => Singleton<GameManager>.Instance;
        private static AdsManager AdsManager => GameManager.AdsManager;

        protected override void OnEnable()
        {
            base.OnEnable();

            // HasPremium uses invoke: false because the task-data subscription already triggers
            // the first build.
            subscriptions.Add(UserService.DailyTasksAndStates.Subscribe(UpdateTasks, invoke: true))
                .Add(UserService.HasPremium.Subscribe(UpdateTasks, invoke: false))
                .Add(bannerPremiumButton.onClick.Subscribe(OnPremiumButtonClicked))
                .Add(EventBus.Subscribe<DailyTaskRewarded>(UpdateTasks))
                .Add(EventBus.Subscribe<RewardedAdSucceed>(OnRewardedAdSucceed));
        }

        private void UpdateTasks() => UsingLoading(async () =>
        {
            var dailyTasks = await UserService.DailyTasksAndStates.GetValue();
            // "Today" is the latest task date in the list, and every other date goes to the
            // earlier section. Max throws on an empty list.
            var today = dailyTasks.Max(x => x.task.Date);
            var hasPremium = await UserService.HasPremium.GetValue();

            isReplacementReady = AdsManager.IsNoAds || AdsManager.RewardedIsLoaded();

            // Old handlers are released before their rows are destroyed.
            taskSubscriptions.UnsubscribeAll();

            contentTodayTask.gameObject.DestroyChildren();
            // The premium banner sits inside the earlier-tasks container and must survive the
            // cleanup.
            contentYesterdayTask.gameObject.GetChildren()
                .Where(child => child != bannerPremium)
                .DestroyAll();

            foreach (var item in dailyTasks)
            {
                CreateTaskItem(item, today, hasPremium);
            }
        });

        private void CreateTaskItem(DailyTaskAndState taskAndState, System.DateTime today, bool hasPremium)
        {
            var task = taskAndState.task;
            var state = taskAndState.state;
            var isToday = task.Date == today;
            var isPremium = task.level == TaskLevel.Premium;

            // The cast below relies on premium-level tasks always using the premium prefab.
            var taskItemPrefab = isPremium ? premiumTaskPrefab : taskPrefab;
            var contentItem = isToday ? contentTodayTask : contentYesterdayTask;

            var taskItem = Instantiate(taskItemPrefab, contentItem);

            taskSubscriptions.Add(taskItem.ReplaceButton.onClick.Subscribe(() => OnReplaceButtonClicked(task)))
                .Add(taskItem.RewardButton.onClick.Subscribe(() => OnRewardButtonClicked(task)));

            if (isPremium)
            {
                var premiumTaskItem = (SeasonPremiumTaskItem)taskItem;

                taskSubscriptions.Add(premiumTaskItem.PremiumButton.onClick.Subscribe(OnPremiumButtonClicked));
            }

            taskItem.SetTask(task, state, hasPremium);
            // Only an earlier non-premium task seen by a user without premium ends up dimmed.
            taskItem.SetTaskActive(isToday || isPremium || hasPremium);
            // A task can be replaced only if it is today's, is not locked behind premium, and is
            // not yet completed or rewarded.
            taskItem.SetTaskReplaceable(
                isToday && (!isPremium || hasPremium)
                && (state.status == TaskStatus.Initial || state.status == TaskStatus.InProgress)
            );
            taskItem.SetReplacementReady(isReplacementReady);

            // For an earlier premium task, a user without premium sees the banner instead of the
            // row. The banner is only updated when such a task exists.
            if (isPremium && !isToday)
            {
                bannerPremium.SetActive(!hasPremium);
                taskItem.gameObject.SetActive(hasPremium);
            }
        }

        private void OnReplaceButtonClicked(DailyTask task)
        {
            UsingLoading(async () =>
            {
                var placements = await UserService.AdPlacements.GetValue();
                // Single throws unless exactly one placement matches this level's name.
                var placement = placements.Single(placement => placement.PlacementName == $"{TaskReplacePlacementPrefix}{task.level}");
                // On standalone, or with the no-ads flag, the replacement is granted without
                // showing an ad.
                var noAds = AdsManager.IsNoAds || GameManager.Platform == Utility.Platform.Standalone;

                if (await ConfirmTaskReplace(noAds))
                {
                    if (noAds)
                    {
                        // Calls the placement overload directly, which is the same path a
                        // successful ad reaches through the event.
                        OnRewardedAdSucceed(placement);
                    }
                    else
                    {
                        AdsManager.ShowRewardedAd(placement);
                    }
                }
            });
        }

        private Task<bool> ConfirmTaskReplace(bool noAds) => Confirmation.Confirm(
            Strings.taskReplaceConfirmationTitle,
            noAds
                ? Strings.taskReplacePremiumConfirmationDescription
                : Strings.taskReplaceConfirmationDescription
        );

        /// <summary>
        /// Ad success arrives through the event bus. The new task list then comes back through the
        /// task-data subscription.
        /// </summary>
        private void OnRewardedAdSucceed(RewardedAdSucceed args)
        {
            OnRewardedAdSucceed(placement: args.placement);
        }

        private void OnRewardedAdSucceed(AdPlacementDetails placement) => UsingLoading(async () =>
        {
            await UserService.RewardAdActivity(placement);
        });

        private void OnRewardButtonClicked(DailyTask task) => UsingLoading(async () =>
        {
            // A null reward dispatches nothing. Otherwise the event also triggers UpdateTasks
            // through this menu's own subscription.
            var reward = await UserService.RewardDailyTask(task.id);
            if(reward != null)
            {
                EventBus.Dispatch(new DailyTaskRewarded(reward));
            }
        });

        private void OnPremiumButtonClicked() => router.Push("/premium", Router.GetOptionsArguments(NavigationOptions.NoFade));

        /// <summary>
        /// Polled every frame. Only today's rows are updated, since earlier rows are never
        /// replaceable.
        /// </summary>
        private void Update()
        {
            var readiness = AdsManager.IsNoAds || AdsManager.RewardedIsLoaded();

            if (readiness != isReplacementReady)
            {
                isReplacementReady = readiness;

                foreach (var taskItem in contentTodayTask.GetComponentsInChildren<SeasonTaskItem>())
                {
                    taskItem.SetReplacementReady(isReplacementReady);
                }
            }
        }
    }
}
