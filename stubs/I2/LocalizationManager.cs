// Stand-in for I2 Localization's LocalizationManager (small working replacement: the current
// language and its change event).
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        private static string currentLanguageCode = "en";

        public static event OnLocalizeCallback OnLocalizeEvent;

        public static string CurrentLanguageCode
        {
            get => currentLanguageCode;
            set
            {
                currentLanguageCode = value;
                OnLocalizeEvent?.Invoke();
            }
        }
    }
}
