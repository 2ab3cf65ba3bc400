// Stand-in for I2 Localization's LocalizedString (small working replacement: a term that reads as its
// translation in the current language).
using System;

namespace I2.Loc
{
    [Serializable]
    public class LocalizedString
    {
        public string mTerm;

        public static implicit operator string(LocalizedString localized) => localized?.ToString();

        public override string ToString() => LocalizationManager.GetTranslation(mTerm) ?? string.Empty;
    }
}
