/*
 * Implements INotificationManager without doing any work. Initialize logs a warning and completes
 * at once, and scheduling or cancelling only writes trace logs. Callers can therefore use it like
 * any other manager. It keeps no state, so the single shared Instance serves every caller.
 */
using System;
using System.Threading.Tasks;

namespace ElteVan.Mimicry.Utility.Notifications
{
    public class EmptyNotificationManager : INotificationManager
    {
        private static readonly Logger logger = Logger.Create<EmptyNotificationManager>(LogLevel.Trace);

        public static readonly EmptyNotificationManager Instance = new EmptyNotificationManager();

        public Task Initialize()
        {
            logger.Warn("Push Notifications are not supported on current platform");
            return Task.CompletedTask;
        }

        public void ScheduleNotification(string id, string title, string text, DateTime time)
        {
            logger.Trace("ScheduleNotification", id, title, text, time);
        }

        public void CancelScheduledNotification(string id)
        {
            logger.Trace("CancelScheduledNotification", id);
        }
    }
}
