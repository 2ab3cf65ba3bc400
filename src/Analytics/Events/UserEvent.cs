/*
 * An event bus message carrying an analytics event name and an optional value. The one-argument
 * constructor leaves value null, which AnalyticsManager sends as a bare event.
 */
using ElteVan.Mimicry.Utility.Events;
using Io.AppMetrica;
using UnityEngine.Purchasing;

namespace ElteVan.Mimicry.Analytics.Events
{
    public class UserEvent : IEvent
    {
        public readonly string name;
        public readonly object value;

        public UserEvent(string name)
        {
            this.name = name;
        }

        public UserEvent(string name, object value)
        {
            this.name = name;
            this.value = value;
        }
    }
}
