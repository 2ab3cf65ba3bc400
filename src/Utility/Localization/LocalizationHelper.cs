/*
 * Answers whether the active language belongs to a fixed set of language codes, and wraps
 * localization-change callbacks in subscriptions.
 */
using System.Collections.Generic;
using I2.Loc;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.Utility.Localization
{
    public static class LocalizationHelper
    {
        private static readonly HashSet<string> RussianCompatibleLanguages = new HashSet<string> {
            "ru", "be", "uk"
        };

        /// <summary>
        /// Matching is exact and case-sensitive, so a code with a region suffix such as "ru-RU" is
        /// not found in the set.
        /// </summary>
        public static bool IsCurrentLanguageRussianCompatible() => RussianCompatibleLanguages.Contains(LocalizationManager.CurrentLanguageCode);

        public static ISubscription OnLocalizationChanged(LocalizationManager.OnLocalizeCallback action) => new LocalizationChangedSubscription(action);
    }
}
