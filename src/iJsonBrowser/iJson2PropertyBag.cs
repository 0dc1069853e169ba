using System.IO;
using System.Linq;
using dorsato.ToolBox;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace iJsonBrowser
{
    /// <summary>
    /// Reads JSON text into a property bag: an object gives a bag of its named properties, an
    /// array a bag of items named [0], [1], ...; values keep their types.
    /// </summary>
    public static class iJson2PropertyBag
    {
        public static PropertyBag ParseJsonString(string json)
        {
            // Dates stay text, as written. JToken.ReadFrom refuses text that ends early, and the
            // reads after it refuse any text after the end.
            var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            var token = JToken.ReadFrom(reader);
            while (reader.Read()) { }
            if (!(token is JObject || token is JArray)) throw new JsonException("The JSON text holds no object or array");
            return ToBag(token);
        }

        private static PropertyBag ToBag(JToken token)
        {
            var bag = new PropertyBag { IsArray = token is JArray };
            if (token is JObject obj)
                bag.AddRange(obj.Properties().Select(p => ToProperty(p.Name, p.Value)));
            else
                bag.AddRange(token.Children().Select((item, i) => ToProperty("[" + i + "]", item)));
            return bag;
        }

        private static ObjProperty ToProperty(string name, JToken token)
        {
            object value = token is JObject || token is JArray ? ToBag(token) : ((JValue)token).Value;
            return new ObjProperty(name, value, false) { SourceDataTypeName = token.Type.ToString() };
        }
    }
}
