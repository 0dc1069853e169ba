using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace dorsato.ToolBox
{
    /// <summary>
    /// The ordered properties of one bag; a name may repeat, as XML elements do.
    /// </summary>
    [JsonConverter(typeof(PropertyBagJsonConverter))]
    public class PropertyBag : List<ObjProperty>
    {
        /// <summary>True for a bag read from a JSON array, which JSON writes back as an array.</summary>
        internal bool IsArray { get; set; }
    }

    /// <summary>
    /// Writes a bag as a JSON object of its properties' names and values (an array for a bag read
    /// from one), and a single property as an object with its one name. Parent is never written.
    /// </summary>
    internal class PropertyBagJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(PropertyBag) || objectType == typeof(ObjProperty);
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            PropertyBag bag = value as PropertyBag;
            if (bag == null)
            {
                bag = new PropertyBag { (ObjProperty)value };
            }
            if (bag.IsArray) writer.WriteStartArray(); else writer.WriteStartObject();
            foreach (ObjProperty item in bag)
            {
                if (!bag.IsArray) writer.WritePropertyName(item.Name);
                serializer.Serialize(writer, item.Value);
            }
            if (bag.IsArray) writer.WriteEndArray(); else writer.WriteEndObject();
        }
    }
}
