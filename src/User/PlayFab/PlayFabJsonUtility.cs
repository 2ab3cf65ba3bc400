/*
 * Serializes and deserializes JSON through the serializer plugin registered with PlayFab, and adds
 * a parse that does not throw and a typed read of a JsonObject property that logs failures.
 */
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using PlayFab;
using PlayFab.Json;

namespace ElteVan.Mimicry.User.PlayFab
{
    public static class PlayFabJsonUtility
    {
        static readonly ISerializerPlugin serializer = PluginManager.GetPlugin<ISerializerPlugin>(PluginContract.PlayFab_Serializer);
        static readonly Logger logger = Logger.Create(typeof(PlayFabJsonUtility));

        public static string ToJson(object obj) => serializer.SerializeObject(obj);

        /// <summary>
        /// Catches any exception from Parse, logs it and returns false with the default value, so a
        /// malformed string yields false and does not throw.
        /// </summary>
        public static bool TryParse<T>(string json, out T result)
        {
            try {
                result = Parse<T>(json);
                return true;
            } catch (System.Exception e) {
                logger.Error(e);
                result = default;
                return false;
            }
        }

        public static T Parse<T>(string json) => serializer.DeserializeObject<T>(json);

        /// <summary>
        /// Returns a stored value directly when it is null or already a T; otherwise it round-trips
        /// the value through JSON to convert it, for example a nested JsonObject into a typed
        /// class.
        /// </summary>
        public static bool TryGetProperty<T>(this JsonObject obj, string key, out T result)
        {
            // Try to get value without conversion
            if (obj.TryGetValue(key, out var value)) {
                // Confirm value type
                try {
                    if (value == null || value is T) {
                        result = (T)value;
                        return true;
                    } else {
                        // Manually deserialize property
                        var rawValueJson = serializer.SerializeObject(value);
                        result = serializer.DeserializeObject<T>(rawValueJson);
                        return true;
                    }
                } catch (System.Exception e) {
                    logger.Error(e);
                }
                // Reached only after a failed conversion, because both success branches return; a
                // missing key logs a warning here instead.
                logger.Error("Can't get property", key, value, "as", typeof(T).GetDisplayName());
            } else {
                logger.Warn("Can't get property", key);
            }
            result = default;
            return false;
        }
    }
}
