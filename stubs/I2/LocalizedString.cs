// Stand-in for I2 Localization's LocalizedString (small working replacement: a term that reads as its
// translation in the current language; a struct with value equality, as in the library).
using System;

namespace I2.Loc
{
    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator LocalizedString(string term) => new LocalizedString { mTerm = term };

        public static implicit operator string(LocalizedString localized) => localized.ToString();

        public override string ToString() => LocalizationManager.GetTranslation(mTerm) ?? string.Empty;
    }
}
