// Stand-in for Firebase Remote Config (plain stand-in: nothing is fetched, so every key reads as unset).
using System.Collections.Generic;

namespace Firebase.RemoteConfig
{
    public class FirebaseRemoteConfig
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static FirebaseRemoteConfig DefaultInstance { get; } = new FirebaseRemoteConfig();

        public ConfigValue GetValue(string key) => new ConfigValue(values.TryGetValue(key, out var value) ? value : string.Empty);
    }

    public readonly struct ConfigValue
    {
        public ConfigValue(string value) => StringValue = value;

        public string StringValue { get; }

        public bool BooleanValue => bool.TryParse(StringValue, out var value) ? value : StringValue == "1";
    }
}
