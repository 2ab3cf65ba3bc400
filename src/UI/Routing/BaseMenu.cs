/*
 * Base class for router-driven menus. It gives each menu a per-instance logger, the scene's
 * Router, shared popup and loading singletons, and a subscription set that is cleared whenever the
 * menu is disabled. Subclasses get helpers to open a store page chosen by a short game key, to run
 * an async action behind the loading indicator with errors turned into alerts, and to buy an item.
 * A purchase runs through UserService, and its outcome goes, on the captured synchronization
 * context, to one of the overridable success, pending or error handlers. The error handler routes
 * insufficient funds to the coins shop and one specific script error to the premium page.
 */
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Localization;
using PlayFab;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Purchasing;
using Object = UnityEngine.Object;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.UI.Routing
{
    public abstract class BaseMenu : MonoBehaviour
    {
        private static readonly Logger baseMenuLogger = Logger.Create<Logger>(LogLevel.Trace);
        protected readonly Subscriptions subscriptions = new Subscriptions();
        /// <summary>
        /// Starts as the shared static logger, so logging works before Awake replaces it with one
        /// created for this instance.
        /// </summary>
        protected Logger logger = baseMenuLogger;
        protected Router router;

        protected static LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;

        protected static Notification Notification => Notification.Instance;

        protected static DefaultAlert Alert => DefaultAlert.Instance;

        protected static DefaultConfirmation Confirmation => DefaultConfirmation.Instance;

        protected static LoadingIndicator LoadingIndicator => LoadingIndicator.Instance;

        protected static InsufficientFundsConfirmation InsufficientFundsConfirmation => InsufficientFundsConfirmation.Instance;

        protected virtual void Awake()
        {
            logger = Logger.Create(this);
            // FindFirstObjectByType returns null when the scene has no Router; OnInsufficientFunds
            // and OnPremiumNotFound both navigate through this field.
            router = FindFirstObjectByType<Router>();
        }

        protected virtual void OnDisable()
        {
            // Subclasses that override OnDisable need to call this base method so that
            // subscriptions added while enabled are released.
            subscriptions.UnsubscribeAll();
        }

        protected virtual void OnDestroy()
        {
        }

        protected static void OpenGamePage(string game)
        {
            // Each known key selects a pair of store links; any other key, including null, throws
            // ArgumentOutOfRangeException.
            switch (game)
            {
                case "dp1":
                    OpenGamePage("https://play.google.com/store/apps/details?id=com.eg.deathpark", "https://apps.apple.com/ru/app/death-park-scary-clown-horror/id1481457207");
                    break;
                case "dp2":
                    OpenGamePage("https://play.google.com/store/apps/details?id=com.eg.deathpark2", "https://apps.apple.com/ru/app/death-park-2-scary-clown-game/id1532887006");
                    break;
                case "a88":
                    OpenGamePage("https://play.google.com/store/apps/details?id=com.eg.antarctica88", "https://apps.apple.com/ru/app/antarctica-88-scary-horror/id1518997118");
                    break;
                case "rr":
                    OpenGamePage("https://play.google.com/store/apps/details?id=com.eg.roadraid.adventure.zombie.survival", "https://apps.apple.com/us/app/road-raid-puzzle-adventure/id1568660644");
                    break;
                case "ht1":
                    OpenGamePage("https://play.google.com/store/apps/details?id=com.eg.horrortale", "https://apps.apple.com/app/horror-tale-kidnapper/id1619069201");
                    break;
                case "ht2":
                    OpenGamePage("https://play.google.com/store/apps/details?id=com.eg.horrortale2", "https://apps.apple.com/app/horror-tale-2-samantha/id1645041459");
                    break;
                case "ht3":
                    OpenGamePage("https://play.google.com/store/apps/details?id=com.eg.horrortale3", "https://apps.apple.com/us/app/horror-tale-3-the-witch/id6739703175");
                    break;
                case "cannibal":
                    OpenGamePage("https://play.google.com/store/apps/details?id=com.eg.horror911.cannibal.escape", "https://apps.apple.com/app/911-cannibal-horror-escape/id1662065581");
                    break;
                case "prey":
                    OpenGamePage("https://play.google.com/store/apps/details?id=com.eg.horror911.prey.escape", "https://apps.apple.com/app/911-prey-horror-escape-game/id6450622838");
                    break;
                case "mimicry":
                    OpenGamePage("https://play.google.com/store/apps/details?id=com.eg.mimicry.horror.online", "https://apps.apple.com/app/mimicry-online-horror/id1591389424");
                    break;
                case "mist":
                    OpenGamePage("https://play.google.com/store/apps/details?id=com.eg.mist.horror.idle.rpg", "https://apps.apple.com/app/mist-horror-idle-survival-rpg/id6499312165");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(game), game, "Unknown game");
            }
        }
        private static void OpenGamePage(string androidLink, string iosLink)
        {
            Urls.OpenGamePage(androidLink);
        }

        protected async void UsingLoading(Func<Task> action)
        {
            try
            {
                // The indicator is shown inside the try, so the finally hides it whatever happens,
                // but only after any error alert's Show task has completed.
                LoadingIndicator.Show();
                await action();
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

        protected virtual void PurchaseItem(GameItem item, string userEvent = null)
        {
            LoadingIndicator.Show();

            // The continuation is scheduled on the synchronization context of the calling thread,
            // so the handlers below run there rather than on a thread-pool thread; this relies on
            // PurchaseItem being called from the main thread.
            UserService.PurchaseItem(item)
                .ContinueWith(task =>
                    {
                        logger.Trace("PurchaseItem", task.Status);
                        LoadingIndicator.Hide();

                        // GetBaseException unwraps the AggregateException to the innermost error
                        // so OnPurchaseError can match it by type. A cancelled task only hides the
                        // indicator, and Result is read only after both checks, so reading it
                        // cannot rethrow.
                        if (task.IsFaulted)
                            OnPurchaseError(item, task.Exception!.GetBaseException());
                        else if (task.IsCanceled)
                        {
                        }
                        else if (task.Result == PurchaseProcessingResult.Pending)
                            OnPurchasePending(item);
                        else
                            OnPurchaseSucceed(item, userEvent);
                    },
                    TaskScheduler.FromCurrentSynchronizationContext()
                );
        }

        protected virtual async void OnPurchaseSucceed(GameItem item, string userEvent = null)
        {
            await Notification.Show(Strings.purchaseSucceed, 2f);

            // The analytics UserEvent carries the item's store id and is sent only when the caller
            // passed an event name.
            if (userEvent != null)
                EventBus.Dispatch(new UserEvent(userEvent, item.info.storeId));
        }

        protected virtual async void OnPurchasePending(GameItem item)
        {
            await Notification.Show(Strings.purchasePending, 2f);
        }

        protected virtual async void OnPurchaseError(GameItem item, Exception e)
        {
            logger.Error(e);

            // Cases are checked in order and the first match wins; anything unmatched gets the
            // generic purchaseError alert.
            switch (e)
            {
                case PlayFabException { Error: { Error: PlayFabErrorCode.InsufficientFunds } }:
                    await OnInsufficientFunds(item.price.currency);
                    break;

                // A script error qualifies only when its code cast to int equals 1331, its Error
                // object is present and that message is exactly "Premium"; it then opens the
                // premium page without an alert.
                case PlayFabScriptExecutionException scriptError when (int)scriptError.ErrorCode == 1331 && scriptError.Error != null && scriptError.Error.Message == "Premium":
                    OnPremiumNotFound();
                    break;

                case LocalizedException localized:
                    await Alert.Show(localized.LocalizedMessage);
                    break;

                default:
                    await Alert.Show(Strings.purchaseError);
                    break;
            }
        }

        protected virtual async Task OnInsufficientFunds(CurrencyInfo currency)
        {
            if (await InsufficientFundsConfirmation.Confirm(currency.notEnoughTitle, currency.notEnoughDescription))
                router.Push("/coins#" + currency.coinsShopTab);
        }
        private void OnPremiumNotFound()
        {
            router.Push("/premium", Router.GetOptionsArguments(NavigationOptions.NoFade));
        }
    }
}
