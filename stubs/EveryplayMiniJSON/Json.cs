// Stand-in for the Everyplay SDK's MiniJSON parser: hands the text on to Newtonsoft.Json and gives back plain values
// (Dictionary<string, object>, List<object>, string, long, double, bool or null; null for text that is not JSON).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EveryplayMiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }) {
                    return Plain(JToken.ReadFrom(reader));
                }
            } catch (JsonReaderException) {
                return null;
            }
        }

        static object Plain(JToken token)
        {
            switch (token.Type) {
            case JTokenType.Object:
                Dictionary<string, object> obj = new Dictionary<string, object>();
                foreach (JProperty property in ((JObject)token).Properties()) obj[property.Name] = Plain(property.Value);
                return obj;
            case JTokenType.Array:
                List<object> list = new List<object>();
                foreach (JToken item in token) list.Add(Plain(item));
                return list;
            case JTokenType.Integer:
                return token.Value<long>();
            case JTokenType.Float:
                return token.Value<double>();
            case JTokenType.Boolean:
                return token.Value<bool>();
            case JTokenType.Null:
                return null;
            }
            return token.Value<string>();
        }
    }
}
