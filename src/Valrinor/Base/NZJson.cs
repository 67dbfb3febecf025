/*
 * Converts between JSON text and SDK values with Newtonsoft.Json under one shared settings object.
 * For the loose targets, text is first parsed to a JToken tree and ToObject then rebuilds it
 * recursively from plain .NET collections. When writing, NZObjectConverter makes any NZObject
 * subclass appear as its dictionary, including NZObjects nested in other values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valrinor.SDK;

namespace Valrinor.Base
{
    /// <summary>
    /// JSON text to and from the SDK's values, through Newtonsoft.Json. Read into object,
    /// Dictionary&lt;string, object&gt; or List&lt;object&gt;, objects become Dictionary&lt;string, object&gt;,
    /// non-empty arrays of objects Dictionary&lt;string, object&gt;[], other arrays object[], whole
    /// numbers int where they fit, else long. Read into another type, properties are matched by name.
    /// </summary>
    static class NZJson
    {
        /// <summary>
        /// DateParseHandling.None keeps date-looking strings as strings instead of DateTime. The
        /// converter only takes part in writing.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            Converters = { new NZObjectConverter() },
        };

        public static T JsonToObject<T>(string json)
        {
            if (typeof(T) != typeof(object) && typeof(T) != typeof(Dictionary<string, object>) && typeof(T) != typeof(List<object>))
                return JsonConvert.DeserializeObject<T>(json, settings);

            var value = ToObject(JsonConvert.DeserializeObject<JToken>(json, settings));
            // Example: "[1, 2]" gives object[] {1, 2}, wrapped in a new List. "[{}]" gives a
            // Dictionary<string, object>[], which array covariance still lets the cast accept.
            // JSON that is not an array makes the cast throw InvalidCastException.
            if (typeof(T) == typeof(List<object>))
                return (T)(object)new List<object>((object[])value);
            // For Dictionary<string, object>, JSON that is not an object makes this cast throw
            // InvalidCastException.
            return (T)value;
        }

        public static string ObjectToJson(object value)
        {
            return JsonConvert.SerializeObject(value, settings);
        }

        static object ToObject(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JTokenType.Array:
                    // Examples: [{"a":1},{"b":2}] gives Dictionary<string, object>[]; [{"a":1}, 3]
                    // gives object[]; [] gives an empty object[], because of the Length > 0 check.
                    var items = token.Select(ToObject).ToArray();
                    if (items.Length > 0 && items.All(x => x is Dictionary<string, object>))
                        return items.Cast<Dictionary<string, object>>().ToArray();
                    return items;
                case JTokenType.Integer:
                    var number = ((JValue)token).Value;
                    // Newtonsoft holds integers that fit Int64 as long and larger ones as
                    // BigInteger. So 5 becomes int 5, 3000000000 stays long, and a BigInteger
                    // passes through unchanged.
                    if (number is long && (long)number >= int.MinValue && (long)number <= int.MaxValue)
                        return (int)(long)number;
                    return number;
                default:
                    // Other scalars keep Newtonsoft's value: double, string, bool or null.
                    // Date-like text stays a string because of the settings.
                    return ((JValue)token).Value;
            }
        }

        /// <summary>
        /// Writes an NZObject as its dictionary.
        /// </summary>
        sealed class NZObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type type)
            {
                // Walks the base-type chain, so subclasses such as NZIdpAccount, which derives
                // from NZObject<string, object>, are matched too.
                for (; type != null; type = type.BaseType)
                {
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(NZObject<,>))
                        return true;
                }
                return false;
            }

            public override bool CanRead
            {
                // With CanRead false, Newtonsoft reads these types its default way and never calls
                // ReadJson.
                get { return false; }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // AsDictionary is found by reflection because the closed generic type is known
                // only at run time. The dictionary is then serialized normally, and any nested
                // NZObject comes back through this converter.
                serializer.Serialize(writer, value.GetType().GetMethod("AsDictionary").Invoke(value, null));
            }
        }
    }
}
