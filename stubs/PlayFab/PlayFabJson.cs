// Stand-in for PlayFab.Json (the SDK's JSON plugin, here over Newtonsoft.Json): a working replacement.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace PlayFab.Json
{
    /// <summary>
    /// A JSON object read into an untyped slot.
    /// </summary>
    public class JsonObject : Dictionary<string, object>
    {
    }

    /// <summary>
    /// A JSON array read into an untyped slot.
    /// </summary>
    public class JsonArray : List<object>
    {
    }

    /// <summary>
    /// Serializes and parses with Newtonsoft.Json under one shared set of settings: nulls are left
    /// out, dates are written as UTC text, enums go by name, and anything read into an object slot
    /// is rebuilt by UntypedConverter as nested JsonObject, JsonArray, long and plain values, with
    /// date text staying text.
    /// </summary>
    public static class PlayFabSimpleJson
    {
        private static readonly JsonSerializerSettings settings = new()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy-MM-ddTHH:mm:ss.FFFZ",
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            DateParseHandling = DateParseHandling.None,
            Converters = { new StringEnumConverter(), new UntypedConverter() }
        };

        public static string SerializeObject(object json) => JsonConvert.SerializeObject(json, settings);

        public static T DeserializeObject<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        /// <summary>
        /// Reads untyped values as the SDK does: objects as JsonObject, arrays as JsonArray, whole
        /// numbers as long, other numbers as double.
        /// </summary>
        private class UntypedConverter : JsonConverter
        {
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => objectType == typeof(object);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
                ToUntyped(JToken.Load(reader));

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                throw new NotSupportedException();

            private static object ToUntyped(JToken token)
            {
                switch (token)
                {
                    case JObject obj:
                        var result = new JsonObject();
                        foreach (var property in obj.Properties())
                        {
                            result[property.Name] = ToUntyped(property.Value);
                        }
                        return result;
                    case JArray array:
                        var list = new JsonArray();
                        list.AddRange(array.Select(ToUntyped));
                        return list;
                    case JValue value when value.Type == JTokenType.Integer:
                        return Convert.ToInt64(value.Value);
                    case JValue value:
                        return value.Value;
                    default:
                        return null;
                }
            }
        }
    }

    internal class SimpleJsonInstance : ISerializerPlugin
    {
        public T DeserializeObject<T>(string json) => PlayFabSimpleJson.DeserializeObject<T>(json);

        public string SerializeObject(object json) => PlayFabSimpleJson.SerializeObject(json);
    }
}
