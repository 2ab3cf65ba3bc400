// Stand-in for I2 Localization's LanguageSourceData (small working replacement: the language list and
// term table read from the embedded Languages.json; empty when the file is missing).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace I2.Loc
{
    public class LanguageSourceData
    {
        public List<LanguageData> languages = new List<LanguageData>();

        // Term -> language code -> text.
        public Dictionary<string, Dictionary<string, string>> terms = new Dictionary<string, Dictionary<string, string>>();

        internal static LanguageSourceData Load()
        {
            using var stream = typeof(LanguageSourceData).Assembly.GetManifestResourceStream("I2.Languages.json");
            if (stream == null)
            {
                return new LanguageSourceData { languages = { new LanguageData { name = "English", code = "en" } } };
            }
            using var reader = new StreamReader(stream);
            return JsonConvert.DeserializeObject<LanguageSourceData>(reader.ReadToEnd());
        }
    }

    public class LanguageData
    {
        public string name;
        public string code;
    }
}
