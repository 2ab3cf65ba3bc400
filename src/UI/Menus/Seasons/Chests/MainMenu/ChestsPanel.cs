/*
 * Keeps the main-menu chest cells in step with the user's chest state. While enabled, the panel
 * rebuilds every cell whenever the chests state changes, and also once on subscribing because of
 * the true flag. It also claims a chest when a ChestOpened event names a game cell's chest. A
 * rebuild clears all cells and their timer listeners, then fills the free cell and one cell per
 * unrewarded game chest in order. It also schedules or cancels a local notification for each of
 * those chests. Timer expiry and resuming from pause both request fresh chest state from the
 * server.
 */
namespace ElteVan.Mimicry.UI.Menus.Seasons.Chests.MainMenu
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using ElteVan.Mimicry.Game;
    using ElteVan.Mimicry.Seasons.Chests;
    using ElteVan.Mimicry.Seasons.Events;
    using ElteVan.Mimicry.User;
    using ElteVan.Mimicry.Utility;
    using ElteVan.Mimicry.Utility.Events;
    using ElteVan.Mimicry.Utility.Events.Subscriptions;
    using ElteVan.Mimicry.Utility.Localization;
    using ElteVan.Mimicry.Utility.Notifications;
    using I2.Loc;
    using UnityEngine;

    public class ChestsPanel : MonoBehaviour
    {
        [SerializeField] private ChestCell freeCell;
        [SerializeField] private ChestCell[] cells;
        [SerializeField] private LocalizedString openTerm;
        [SerializeField] private LocalizedString queueTerm;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private INotificationManager NotificationManager => Singleton<GameManager>.Instance.NotificationManager;
        private LocalizedStrings Strings => Singleton<GameManager>.Instance.LocalizedStrings;

        /// <summary>
        /// Chests are refreshed only on resume, when pauseStatus is false.
        /// </summary>
        private async void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                await UserService.UpdateChests();
            }
        }

        private void OnEnable()
        {
            this.subscriptions
                .Add(EventBus.Subscribe<ChestOpened>(e => OpenChest(e.chestId)))
                .Add(UserService.ChestsState.Subscribe(UpdateChests, true));
        }

        private void OnDisable()
        {
            // Dropping both subscriptions stops a disabled panel from rebuilding cells or claiming
            // chests.
            this.subscriptions.UnsubscribeAll();
        }

        /// <summary>
        /// Cells are cleared before the awaits. Single throws unless the configs hold exactly one
        /// entry for the free type and for each displayed chest's type.
        /// </summary>
        private async void UpdateChests()
        {
            ClearCells();
            var configs = await UserService.ChestsConfigs.GetValue();
            var chests = await UserService.ChestsState.GetValue();
            var displayName = await UserService.DisplayName.GetValue();

            this.freeCell.SetChest(chests.free, configs.Single(x => x.type == ChestType.Free));
            this.freeCell.Timer.onTimerExpired.AddListener(OnTimerExpired);

            ScheduleChestNotification(chests.free, displayName);

            // Both flags are computed once over all game chests, before any cell is filled, and
            // they decide the labels of queued chests.
            var hasOpeningChest = chests.game.Any(x => x != null && x.status == ChestStatus.Opening);
            var hasQueuedChest = chests.game.Any(x => x != null && x.status == ChestStatus.Queued);

            foreach (var chest in chests.game)
            {
                if (chest != null && chest.status != ChestStatus.Rewarded)
                {
                    var config = configs.Single(x => x.type == chest.type);

                    // First throws if there are more displayable chests than game cells.
                    FillEmptyCell(chest, config, hasOpeningChest, hasQueuedChest);

                    ScheduleChestNotification(chest, displayName);
                }
            }

        }

        private void FillEmptyCell(Chest chest, ChestConfig config, bool hasOpeningChest, bool hasQueuedChest)
        {
            var cell = this.cells.First(x => x.IsEmptyCell());
            cell.SetChest(chest, config);
            cell.Timer.onTimerExpired.AddListener(OnTimerExpired);

            // With no chest opening, a queued chest gets the open term as its label. With one
            // opening and queued chests present, its label is hidden.
            if (chest.status == ChestStatus.Queued)
            {
                if (!hasOpeningChest)
                {
                    cell.SetLabelTerm(this.openTerm.mTerm);
                }
                else if (!hasQueuedChest)
                {
                    cell.SetLabelTerm(this.queueTerm.mTerm);
                }
                else
                {
                    cell.SetActiveLabel(false);
                }
            }
        }

        private void ClearCells()
        {
            this.freeCell.Clear();
            // Each rebuild removes the listener here and adds it again when filling, so each
            // expiry calls OnTimerExpired once.
            this.freeCell.Timer.onTimerExpired.RemoveListener(OnTimerExpired);

            foreach (var cell in this.cells)
            {
                cell.Clear();
                cell.Timer.onTimerExpired.RemoveListener(OnTimerExpired);
            }
        }

        private async void OnTimerExpired()
        {
            // The handler waits 1000 ms after expiry and then asks the server for fresh chest
            // state.
            await Task.Delay(1000);
            await UserService.UpdateChests();
        }

        private void OpenChest(string chestId)
        {
            // Only game cells are searched, so a ChestOpened event for the free chest does nothing
            // here. SingleOrDefault throws if two cells hold the same chest id.
            var cell = this.cells.SingleOrDefault(x => x.Chest != null && x.Chest.id == chestId);

            if (cell != null)
            {
                cell.OpenChest();
            }
        }

        private void ScheduleChestNotification(Chest chest, string displayName)
        {
            // Only an opening chest with a parsable openTime gets a notification at that time. Any
            // other chest, including one whose time fails to parse, has the notification under its
            // id cancelled.
            if (chest.status == ChestStatus.Opening && DateTime.TryParse(chest.openTime, out var openTime))
            {
                var title = this.Strings.chestOpenedTitle;
                var description = string.Format(this.Strings.chestOpenedDescription, displayName);
                this.NotificationManager.ScheduleNotification(chest.id, title, description, openTime);
            }
            else
            {
                this.NotificationManager.CancelScheduledNotification(chest.id);
            }
        }
    }
}
