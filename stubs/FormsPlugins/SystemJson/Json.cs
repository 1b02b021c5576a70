// Stand-in for System.Json: JSON values read and written by Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Json
{
    public class JsonValue
    {
        readonly JToken token;

        internal JsonValue(JToken token) { this.token = token; }

        public int Count => ((JContainer)token).Count;

        public JsonValue this[string key] => Wrap(((JObject)token).TryGetValue(key, out var value) ? value : throw new KeyNotFoundException(key));

        public JsonValue this[int index] => Wrap(((JArray)token)[index]);

        public static JsonValue Parse(string jsonString)
        {
            using var reader = new JsonTextReader(new StringReader(jsonString)) { DateParseHandling = DateParseHandling.None };
            return Wrap(JToken.ReadFrom(reader));
        }

        public static JsonValue Load(Stream stream) => Parse(new StreamReader(stream).ReadToEnd());

        public override string ToString() => token.ToString(Formatting.None);

        public static implicit operator JsonValue(string value) => new JsonValue(new JValue(value));

        public static implicit operator string(JsonValue value) => value is null ? null : (string)value.token;

        public static implicit operator bool(JsonValue value) => (bool)value.token;

        static JsonValue Wrap(JToken token) => token.Type == JTokenType.Null ? null : token is JObject ? new JsonObject(token) : new JsonValue(token);
    }

    public class JsonObject : JsonValue
    {
        internal JsonObject(JToken token) : base(token) { }
    }
}
