/*
 * An event bus message that AnalyticsManager forwards as a named property, passing value to each
 * provider unchanged.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Analytics.Events
{
    public class UserProperty : IEvent
    {
        public readonly string name;
        public readonly object value;

        public UserProperty(string name, object value)
        {
            this.name = name;
            this.value = value;
        }
    }
}
