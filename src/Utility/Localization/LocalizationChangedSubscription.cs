/*
 * Wraps a localization-change callback as an ISubscription. The constructor adds it to
 * LocalizationManager.OnLocalizeEvent, and Unsubscribe removes the same delegate, which is why the
 * delegate is kept in a field.
 */
using I2.Loc;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.Utility.Localization
{
    public class LocalizationChangedSubscription : ISubscription
    {
        private readonly LocalizationManager.OnLocalizeCallback action;

        public LocalizationChangedSubscription(LocalizationManager.OnLocalizeCallback action)
        {
            this.action = action;
            LocalizationManager.OnLocalizeEvent += action;
        }

        public void Unsubscribe() => LocalizationManager.OnLocalizeEvent -= action;
    }
}
