// Stand-in for I2 Localization's LocalizationManager (small working replacement: languages and terms
// from Languages.json, the current language, its change event, translations and {[PARAM]} parameters).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        public static readonly List<LanguageSourceData> Sources = new List<LanguageSourceData>();

        private static string currentLanguage;
        private static string currentLanguageCode;

        public static event OnLocalizeCallback OnLocalizeEvent;

        public static string CurrentLanguage
        {
            get
            {
                EnsureLanguage();
                return currentLanguage;
            }
            set => SetLanguageAndCode(value, GetLanguageCode(value));
        }

        public static string CurrentLanguageCode
        {
            get
            {
                EnsureLanguage();
                return currentLanguageCode;
            }
            set => SetLanguageAndCode(GetLanguageFromCode(value), value);
        }

        public static void UpdateSources()
        {
            if (Sources.Count == 0)
            {
                Sources.Add(LanguageSourceData.Load());
            }
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            // SkipDisabled is ignored and every language is listed, where I2 leaves out disabled
            // languages by default.
            UpdateSources();
            return Sources.SelectMany(source => source.languages).Select(language => language.name).Distinct().ToList();
        }

        public static string GetLanguageFromCode(string Code, bool exactMatch = true)
        {
            UpdateSources();
            return Sources.SelectMany(source => source.languages)
                .FirstOrDefault(language => string.Equals(language.code, Code, StringComparison.OrdinalIgnoreCase))?.name;
        }

        public static string GetLanguageCode(string Language)
        {
            UpdateSources();
            return Sources.SelectMany(source => source.languages).FirstOrDefault(language => language.name == Language)?.code;
        }

        /// <summary>
        /// The term's text in the current (or given) language; a term with no translation reads as the term itself.
        /// </summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            if (string.IsNullOrEmpty(Term))
            {
                return Term;
            }
            UpdateSources();
            var code = overrideLanguage != null ? GetLanguageCode(overrideLanguage) ?? overrideLanguage : CurrentLanguageCode;
            // FixForRTL and the other right-to-left options are ignored, so right-to-left text
            // comes back as stored, where I2 fixes it for display.
            var translation = Term;
            foreach (var source in Sources)
            {
                if (source.terms.TryGetValue(Term, out var texts) && texts.TryGetValue(code ?? "", out var text) && !string.IsNullOrEmpty(text))
                {
                    translation = text;
                    break;
                }
            }
            if (applyParameters && localParametersRoot != null)
            {
                translation = ApplyParameters(translation, localParametersRoot);
            }
            return translation;
        }

        internal static string ApplyParameters(string text, GameObject root)
        {
            foreach (var manager in root.GetComponents<ILocalizationParamsManager>())
            {
                foreach (var name in manager.ParameterNames)
                {
                    text = text.Replace("{[" + name + "]}", manager.GetParameterValue(name));
                }
            }
            return text;
        }

        private static void EnsureLanguage()
        {
            if (currentLanguageCode == null)
            {
                var first = GetAllLanguages().FirstOrDefault();
                currentLanguage = first;
                currentLanguageCode = first != null ? GetLanguageCode(first) : "en";
            }
        }

        private static void SetLanguageAndCode(string language, string code)
        {
            EnsureLanguage();
            // As I2 does: a language that is not in the sources is ignored.
            if (string.IsNullOrEmpty(language) || string.IsNullOrEmpty(code) || (language == currentLanguage && code == currentLanguageCode))
            {
                return;
            }
            currentLanguage = language;
            currentLanguageCode = code;
            foreach (var localize in UnityEngine.Object.FindObjectsOfType<Localize>(true))
            {
                localize.OnLocalize(true);
            }
            OnLocalizeEvent?.Invoke();
        }
    }
}
