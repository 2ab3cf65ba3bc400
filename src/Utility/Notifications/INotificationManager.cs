/*
 * Notification contract: async Initialize, plus scheduling and cancelling notifications keyed by a
 * string id.
 */
using System;

namespace ElteVan.Mimicry.Utility.Notifications
{
    public interface INotificationManager
    {
        System.Threading.Tasks.Task Initialize();

        void ScheduleNotification(string id, string title, string text, DateTime time);

        void CancelScheduledNotification(string id);
    }
}
